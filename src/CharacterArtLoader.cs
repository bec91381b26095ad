/*
 * Loads the character list asset once in Awake, drops null slots, sets each character's lock state
 * and builds static tables that the rest of the game queries. Locked characters that cannot be
 * bought with ads are grouped by rarity in lockedCharacters; egg purchases draw a random name from
 * there, and UnlockedCharacter removes names as they are unlocked. Every static getter reads state
 * built in Awake, so Awake must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterArtLoader : MonoBehaviour
{

    private const string characterResourcesPath = "CharacterList";


    static CharacterArt[] allArtObjs;
    static CharacterLoadOrderScriptable characters;
    void Awake()
    {
        characters = (CharacterLoadOrderScriptable)Resources.Load(characterResourcesPath);
        CharacterSelect.LoadUnlockedCharacters();

        // Decrementing i after RemoveAt rechecks the slot that the removal shifted down, so runs
        // of consecutive nulls are all removed.
        for (int i = 0; i < characters.charList.Length; i++)
        {
            if (characters.charList[i] == null)
            {
                characters.charList.RemoveAt(i);
                i--;
            }
        }

        int artCount = characters.charList.Length;
        allArtObjs = new CharacterArt[artCount];
        for (int i = 0; i < artCount; i++)
        {
            characters.charList[i].lockState = CharacterSelect.IsCharacterUnlocked(characters.charList[i].name);
            // Only locked characters without the ADS flag go into the egg pool, and a character
            // named Dragon is left out of it.
            if (characters.charList[i].lockState == CharacterLockState.Locked && (characters.charList[i].purchaseCurrencies & PurchaseTypes.ADS) == 0)
            {
                if (!lockedCharacters.ContainsKey(characters.charList[i].characterRarity))
                    lockedCharacters[characters.charList[i].characterRarity] = new List<string>();

                if (characters.charList[i].name.CompareTo("Dragon") != 0)
                    lockedCharacters[characters.charList[i].characterRarity].Add(characters.charList[i].name);
                else
                    Debug.Log("Skipping dragon");
            }
            allArtObjs[i] = characters.charList[i].artObj;
            // Characters whose purchase flags equal ANY are unlocked at load, and the first of
            // them becomes the selected character when no selection is stored.
            if (characters.charList[i].purchaseCurrencies == PurchaseTypes.ANY)
            {
                if (string.IsNullOrEmpty(PlayerPrefs.GetString("selectedCharacter")))
                    PlayerPrefs.SetString("selectedCharacter", characters.charList[i].name);

                CharacterSelect.AddUnlockedCharacter(characters.charList[i].name, characters.charList[i].characterRarity);
            }
        }
    }

    /// <summary>
    /// Equals the charList length after null removal, since allArtObjs is sized after that pass.
    /// </summary>
    public static int Count { get { return allArtObjs.Length; } }

    public static CharacterLoaderScriptable GetArtObj(int i)
    {
        return characters.charList[i];
    }

    public static CharacterLoaderScriptable GetSelectedCharacter()
    {
        return GetArtObj(PlayerPrefs.GetString("selectedCharacter"));
    }

    public static CharacterLoaderScriptable GetArtObj(string name)
    {
        int count = Count;
        for (int i = 0; i < count; i++)
        {
            if (characters.charList[i].name == name)
            {
                return characters.charList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Results follow list order, not the order of names, and unmatched names leave null slots at
    /// the end; for example, three names of which two are found give those two in list order, then
    /// null.
    /// </summary>
    public static CharacterLoaderScriptable[] GetArtObj(params string[] names)
    {
        CharacterLoaderScriptable[] chars = new CharacterLoaderScriptable[names.Length];
        int count = Count;
        int nameCount = names.Length;
        int insert = 0;
        for (int i = 0; i < count; i++)
        {
            for (int j = 0; j < nameCount; j++)
            {
                if (characters.charList[i].name == names[j])
                {
                    chars[insert++] = characters.charList[i];
                }
            }
        }
        return chars;
    }

    public static CharacterLoaderScriptable[] GetCharacterListSorted()
    {
        CharList list = characters.charList;
        CharacterLoaderScriptable[] finalValues = list.ToArray();
        System.Array.Sort<CharacterLoaderScriptable>(finalValues, (x, y) =>
        {
            // False sorts before true, so locked characters come first and unlocked ones last.
            return (x.lockState == CharacterLockState.Unlocked).CompareTo(y.lockState == CharacterLockState.Unlocked);
        });
        return finalValues;
    }

    static Dictionary<Egg.Rarity, List<string>> lockedCharacters = new Dictionary<Egg.Rarity, List<string>>();
    public static void UnlockedCharacter(string charName, Egg.Rarity characterRarity)
    {
        if (lockedCharacters.ContainsKey(characterRarity))
            lockedCharacters[characterRarity].Remove(charName);
    }

    public static void UnlockedCharacter(string charName)
    {
        foreach (KeyValuePair<Egg.Rarity, List<string>> kvp in lockedCharacters)
        {
            kvp.Value.Remove(charName);
        }
    }


    public static string GetRandomCharacterToUnlock(Egg.Rarity characterRarity, out Egg.Rarity realRarity)
    {
        List<string> list;
        // The assignment inside the condition binds list only when the key exists.
        if (lockedCharacters.ContainsKey(characterRarity) && (list = lockedCharacters[characterRarity]).Count > 0)
        {
            int selectedCharacterIndex = UnityEngine.Random.Range(0, list.Count);
            string selectedCharacter = list[selectedCharacterIndex];
            list.RemoveAt(selectedCharacterIndex);
            realRarity = characterRarity;
            return selectedCharacter;
        }
        else
        {
            // The requested pool is missing or empty, so this picks the rarity with the most names
            // left, taking the first one on a tie. Example: Rare is requested but empty, Common
            // has 3 and Epic has 1, so the call recurses on Common and returns a Common name with
            // realRarity set to Common.
            int mostRemainingCountFromKeys = int.MinValue;
            Egg.Rarity mostRemainingKey = characterRarity;
            foreach (KeyValuePair<Egg.Rarity, List<string>> kvp in lockedCharacters)
            {
                if (kvp.Value.Count > mostRemainingCountFromKeys)
                {
                    mostRemainingCountFromKeys = kvp.Value.Count;
                    mostRemainingKey = kvp.Key;
                }
            }

            // When the requested rarity is itself the largest pool, every pool is empty and null
            // is returned.
            if (mostRemainingKey == characterRarity)
            {
                realRarity = mostRemainingKey;
                return null;
            }
            else
            {
                return GetRandomCharacterToUnlock(mostRemainingKey, out realRarity);
            }
        }
    }

    /// <summary>
    /// Reports whether a random pick for this exact rarity would succeed without falling back to
    /// another rarity.
    /// </summary>
    public static bool GetRarityHasRemainingCharacter(Egg.Rarity characterRarity)
    {
        List<string> list;
        if (lockedCharacters.ContainsKey(characterRarity) && (list = lockedCharacters[characterRarity]).Count > 0)
        {
            return true;
        }

        return false;
    }

}
