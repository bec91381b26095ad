/*
 * Fades level objects out, either one at a time or all at once. StartFade first shrinks the object
 * toward 75% of its scale over the given time and turns off its collisions. When that time runs
 * out, OnFadeEnd puts the object on the BG layer and fires the shared callback. From then on
 * EntityUpdate moves the object 60 units along local +z and shrinks it, and asks KitManager to
 * recycle once it arrives. The static FadeOut skips the timed shrink and ends the fade of every
 * eligible active object at once. Restart undoes all of this.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class LevelBasedObject : Entity
{

    private Vector3 defaultScale = new Vector3();
    /// <summary>
    /// This starts as a multiplier; Awake replaces it with the object's own scale times 0.75 on
    /// each axis, so a scale of (2,2,2) gives (1.5,1.5,1.5).
    /// </summary>
    private Vector3 fadedScale = new Vector3(0.75f, 0.75f, 0.75f);

    private float currentFadeTime = 0; // when -> 0, start recycling process
    private float fadeOutTimer = 0;

    protected bool fading = false;
    protected bool faded = false;

    private Vector3 localFadeLastPos = new Vector3(0, 0, 0);
    [NonSerialized] private float fadeSpeed = 25f;

    /// <summary>
    /// Static, so all instances share one callback: each StartFade overwrites it, and the first
    /// OnFadeEnd to run fires it and clears it.
    /// </summary>
    private static Action fadeoutCompleteCallback;

    private int defaultLayer = 0;
    private int bgLayer = 0;
    private int noCollisionLayer = 0;

    private Vector3 localFadeStart;

    [NonSerialized] public MeshFilter[] meshFilters;

    protected override void Awake()
    {
        defaultScale = transform.localScale;
        fadedScale = Vector3.Scale(transform.localScale, fadedScale);
        defaultLayer = gameObject.layer;
        bgLayer = LayerMask.NameToLayer("BG");
        noCollisionLayer = LayerMask.NameToLayer("IgnoreCollision");

        meshFilters = GetComponentsInChildren<MeshFilter>(true);

        base.Awake();
    }

    public override void Restart()
    {
        base.Restart();

        transform.localScale = defaultScale;

        fading = false;
        currentFadeTime = 0;
        fadeOutTimer = 0;

        IcyUtils.ChangeLayersRecursively(this.gameObject, defaultLayer);
        faded = false;
    }

    

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void EntityUpdate(float dt)
    {
        if (currentFadeTime > 0)
        {
            currentFadeTime -= dt;

            // Progress is elapsed time over total time. With fadeOutTimer 2 and currentFadeTime
            // 0.5, t is 0.75, so the scale is three quarters of the way to fadedScale.
            if (!faded)
                transform.localScale = Vector3.Lerp(defaultScale, fadedScale, (fadeOutTimer - currentFadeTime) / fadeOutTimer);

            if (currentFadeTime <= 0)
                OnFadeEnd();
        }

        if (faded)
        {
            // Subtracting (0,0,-60) puts the target 60 units further along local +z than the fade
            // start, reached at fadeSpeed units per second.
            localFadeLastPos = Vector3.MoveTowards(localFadeLastPos, localFadeStart - new Vector3(0f,0f,-60f), fadeSpeed * dt);

            // The squared distance under 0.01 means within 0.1 units. The recycle request repeats
            // on each update that the object stays there.
            if ((localFadeLastPos - (localFadeStart - new Vector3(0f, 0f, -60f))).sqrMagnitude < 0.01f)
            {
                KitManager.instance.RecycleFadedKitFish();
            }

            transform.localPosition = localFadeLastPos;

            // The shrink runs at 0.005 units per second, much slower than the 25 units per second
            // drift.
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, 0.005f*dt);
        }
    }

    protected virtual void OnFadeEnd()
    {
        IcyUtils.ChangeLayersRecursively(this.gameObject, bgLayer);

        if (fadeoutCompleteCallback != null)
        {
            fadeoutCompleteCallback();
            fadeoutCompleteCallback = null;
        }

        faded = true;
    }

    public static void FadeOut(float fadeTime, Action fadeoutcall = null)
    {
        List<MeshFilter> meshesToFade = new List<MeshFilter>(100);

        // i holds the entity count, taken once before the loop.
        for (int i = EntityManager.allEnts.Count, j = 0; j < i; ++j)
        {
            LevelBasedObject lbo = EntityManager.allEnts[j] as LevelBasedObject;

            if(lbo != null && lbo.isActiveAndEnabled && lbo.CheckFadeCondition())
            {
                for(int k=0, l=lbo.meshFilters.Length;k<l;++k)
                    meshesToFade.Add(lbo.meshFilters[k]);

                // The fade moves back from where the object stands, as StartFade sets it.
                lbo.localFadeLastPos = lbo.localFadeStart = lbo.transform.localPosition;
                // This ends the fade at once with no timed shrink, going straight to the drift in
                // EntityUpdate; it also fires any callback stored by an earlier StartFade.
                lbo.OnFadeEnd();
            }
        }

        // The meshes of every object faded here go over together in one array.
        KitFading.AddFadingKit(meshesToFade.ToArray(), null);

        KitManager.instance.DisableAllActiveSpawners();

        if (fadeoutcall != null)
        {
            fadeoutcall();
            fadeoutcall = null;
        }
    }

    protected virtual void StartFade(float fadeTime, Action fadeEndCall = null)
    {
        fadeOutTimer = fadeTime;
        currentFadeTime = fadeTime;
        fading = true;

        fadeoutCompleteCallback = fadeEndCall;

        localFadeLastPos = transform.localPosition;
        localFadeStart = transform.localPosition;

        // Objects already on BG stay there; the others lose collisions during the shrink until
        // OnFadeEnd moves them to BG.
        if(gameObject.layer != bgLayer)
        {
            IcyUtils.ChangeLayersRecursively(this.gameObject, noCollisionLayer);
        }
    }

    /// <summary>
    /// Returning true lets FadeOut take every active LevelBasedObject; subclasses can override this
    /// to exclude some.
    /// </summary>
    public virtual bool CheckFadeCondition()
    {
        return true;
    }

}
