/*
 * Plays pooled particle effects. Each play takes a finished copy of the prefab (or instantiates
 * one), moves it to the position, parent and layer asked for, restarts all its particle systems
 * and, once they have died out or their duration plus lifetime has passed, deactivates the copy
 * and keeps it under the pool for the next play. Coloured plays set each system's start colour to
 * a random range from the given colours (system i takes entry i, wrapping round); plain plays
 * restore the prefab's own colours.
 */
using UnityEngine;
using System.Collections.Generic;

public class PFXPool : MonoBehaviour
{
    public static PFXPool instance = null;

    private class PFX
    {
        public GameObject obj;
        public GameObject prefab;
        public ParticleSystem[] systems;
        public ParticleSystem.MinMaxGradient[] startColours;
        public float endTime;
    }

    private Dictionary<GameObject, Stack<PFX>> idle = new Dictionary<GameObject, Stack<PFX>>();
    private List<PFX> playing = new List<PFX>();

    private void Awake()
    {
        instance = this;
    }

    public void PlayPFX(GameObject prefab, Vector3 pos, Transform parent)
    {
        if (prefab != null)
            Play(prefab, pos, prefab.layer, parent, null);
    }

    public void PlayPFX(GameObject prefab, Vector3 pos, int layer, Transform parent)
    {
        if (prefab != null)
            Play(prefab, pos, layer, parent, null);
    }

    public void PlayColouredPFX(GameObject prefab, Vector3 pos, PFXColours[] colours)
    {
        if (prefab != null)
            Play(prefab, pos, prefab.layer, null, colours);
    }

    private void Play(GameObject prefab, Vector3 pos, int layer, Transform parent, PFXColours[] colours)
    {
        PFX fx = Take(prefab);
        fx.obj.transform.SetParent(parent != null ? parent : transform, true);
        fx.obj.transform.position = pos;
        IcyUtils.ChangeLayersRecursively(fx.obj, layer);
        fx.obj.SetActive(true);

        float duration = 0f;
        for (int i = 0; i < fx.systems.Length; i++)
        {
            ParticleSystem.MainModule main = fx.systems[i].main;
            if (colours != null && colours.Length > 0)
            {
                PFXColours col = colours[i % colours.Length];
                main.startColor = new ParticleSystem.MinMaxGradient(col.minCol, col.maxCol);
            }
            else
            {
                main.startColor = fx.startColours[i];
            }
            duration = Mathf.Max(duration, main.duration + main.startLifetimeMultiplier);
            fx.systems[i].Clear(false);
            fx.systems[i].Play(false);
        }
        fx.endTime = Time.time + duration;
        playing.Add(fx);
    }

    private PFX Take(GameObject prefab)
    {
        Stack<PFX> stack;
        if (idle.TryGetValue(prefab, out stack))
        {
            while (stack.Count > 0)
            {
                PFX pooled = stack.Pop();
                // Copies destroyed along with a parent they were played under are dropped.
                if (pooled.obj != null)
                    return pooled;
            }
        }

        PFX fx = new PFX();
        fx.prefab = prefab;
        fx.obj = Instantiate(prefab, transform);
        fx.systems = fx.obj.GetComponentsInChildren<ParticleSystem>(true);
        fx.startColours = new ParticleSystem.MinMaxGradient[fx.systems.Length];
        for (int i = 0; i < fx.systems.Length; i++)
            fx.startColours[i] = fx.systems[i].main.startColor;
        return fx;
    }

    private void Update()
    {
        for (int i = playing.Count - 1; i >= 0; i--)
        {
            PFX fx = playing[i];
            if (fx.obj == null)
            {
                playing.RemoveAt(i);
                continue;
            }
            if (Time.time < fx.endTime && IsAlive(fx))
                continue;

            playing.RemoveAt(i);
            fx.obj.SetActive(false);
            fx.obj.transform.SetParent(transform, false);

            Stack<PFX> stack;
            if (!idle.TryGetValue(fx.prefab, out stack))
                idle[fx.prefab] = stack = new Stack<PFX>();
            stack.Push(fx);
        }
    }

    private static bool IsAlive(PFX fx)
    {
        for (int i = 0; i < fx.systems.Length; i++)
        {
            if (fx.systems[i] != null && fx.systems[i].IsAlive(false))
                return true;
        }
        return false;
    }
}
