/*
 * Holds a character's art for each level: each ArtObject pairs one level's root GameObject with
 * components cached from it in Awake, plus a collider rect drawn in the editor. GetLevel and
 * GetArtForLevel map a level number to an entry, EnableOnlyArtForLevel shows one level's art and
 * hides the rest, and FindArt fills the array in the editor from child Animators named by stage.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ArtObject
{
    public GameObject artGO;
    public GameObject meshParent;

    [HideInInspector]
    public Animator characterAnimator;
    [HideInInspector]
    public Transform characterRotator;
    [HideInInspector]
    public TrailRenderer characterTrail;

    public Rect colliderRect;
    /// <summary>
    /// Hidden from the inspector; when true, OnDrawGizmosSelected draws this level's colliderRect
    /// as a wire box.
    /// </summary>
    [HideInInspector] public bool shouldDrawCollider;
}

public class CharacterArt : MonoBehaviour
{
    public ArtObject[] characterArtLevels;
    public PFXColours[] deathCols;
    /// <summary>
    /// This field hides the inherited Object.name, so reads of name in this class get this string,
    /// not the GameObject's name.
    /// </summary>
    public string name;

    private void Awake()
    {
        for (int i = 0; i < characterArtLevels.Length; i++)
        {
            ArtObject art = characterArtLevels[i];
            art.characterAnimator = art.artGO.GetComponent<Animator>();
            art.characterRotator = art.artGO.transform;
            art.characterTrail = art.artGO.GetComponent<TrailRenderer>();
            // A level with no assigned mesh parent falls back to its child named BodyNode.
            if (art.meshParent == null)
            {
                art.meshParent = art.artGO.transform.Find("BodyNode").gameObject;
            }
        }
    }

    void OnValidate()
    {
        for (int i = 0; i < characterArtLevels.Length; i++)
        {
            ArtObject art = characterArtLevels[i];
            if (art.meshParent == null && art.artGO)
            {
                art.meshParent = art.artGO.transform.Find("BodyNode").gameObject;
            }
        }
    }

    public ArtObject GetLevel(int newLevel)
    {
        // Levels past the end return the last entry; unlike GetArtForLevel, the low end is not
        // clamped.
        if (newLevel >= characterArtLevels.Length)
        {
            return characterArtLevels[characterArtLevels.Length - 1];
        }
        return characterArtLevels[newLevel];
    }

    public ArtObject GetArtForLevel(int level)
    {
        return characterArtLevels[Mathf.Clamp(level, 0, characterArtLevels.Length - 1)];
    }

    public void EnableOnlyArtForLevel(int level)
    {
        for (int i = 0; i < characterArtLevels.Length; i++)
        {
            // Levels are 1-based here: level 1 shows index 0, and level 0 or a level past the
            // array hides every entry.
            characterArtLevels[i].artGO.SetActive(i == level - 1);
        }
    }

    //*************************************************************\\
    //*---------------- EDITOR ONLY FUNCTIONS --------------------*\\
    //*************************************************************\\

    void OnDrawGizmosSelected()
    {
        Gizmos.color = ColorDefs.ForestGreen;
        for (int i = 0; i < characterArtLevels.Length; i++)
        {
            if (characterArtLevels[i].shouldDrawCollider)
            {
                Gizmos.DrawWireCube(transform.position + IcyUtils.asVec3(characterArtLevels[i].colliderRect.position, 0f), characterArtLevels[i].colliderRect.size);
            }
        }
    }

    public void FindArt()
    {
        if (string.IsNullOrEmpty(name))
        {
            name = this.gameObject.name.Replace("Player_", string.Empty);
        }

        Dictionary<int, GameObject> dictAnimators = new Dictionary<int, GameObject>();

        Animator[] anims = GetComponentsInChildren<Animator>(true);
        for (int i = 0; i < anims.Length; i++)
        {
            // The match ignores case, and the last character of the name is parsed as the level,
            // so Stage01 becomes key 1. Two animators ending in the same digit make Add throw.
            if (anims[i].name.ToLower().Contains("stage0"))
            {
                dictAnimators.Add(int.Parse(anims[i].name[anims[i].name.Length - 1].ToString()), anims[i].gameObject);
            }
        }

        // An existing array that is already long enough keeps its extra entries.
        if (characterArtLevels == null || characterArtLevels.Length < dictAnimators.Count)
        {
            characterArtLevels = new ArtObject[dictAnimators.Count];
        }

        for (int i = 0; i < dictAnimators.Count; i++)
        {
            if (characterArtLevels[i] == null)
            {
                characterArtLevels[i] = new ArtObject();
            }

            // Keys must run from 1 to the count with no gaps, because index i reads key i + 1.
            characterArtLevels[i].artGO = dictAnimators[i + 1];
        }
    }

}
