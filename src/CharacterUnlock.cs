/*
 * Presents a newly unlocked character. PopulateUnlockedCharacter places the character's base model
 * and shows only the background, egg and label matching its rarity. ClaimCharacter or
 * UseCharacterNow then clear that model. Claiming navigates back, switching to the egg screen
 * unless back navigation returned the default panel or the shop. Using selects the character
 * through CharacterSelect.instance. Both schedule the rate-us check two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CharacterUnlock : MonoBehaviour
{
    [SerializeField] private Transform characterContainer;

    [SerializeField] private Text nameField;

    /// <summary>
    /// The three arrays are indexed by rarity value and looped by rarityLabels' length, so the
    /// other two need at least as many entries.
    /// </summary>
    [SerializeField] private GameObject[] rarityBackgrounds;
    [SerializeField] private GameObject[] rarityEggs;
    [SerializeField] private GameObject[] rarityLabels;

    public static CharacterUnlock instance = null;
    private static List<string> unlockedCharacters = new List<string>();

    private CharacterLoaderScriptable currentCharArt;
    private float totalSize;
    private int charCount;
    private float intervals;
    private float offset;
    private string currentCharacterID;

    [SerializeField] private float charScale = 1.0f;

    void Awake()
    {
        instance = this;

        // Clears editor placeholder models, back to front so indices stay valid.
        var length = characterContainer.childCount;
        for (int i = 0; i < length; i++)
        {
            //Destroy Children
            Destroy(characterContainer.GetChild(length - 1 - i).gameObject);
        }
    }

    public void PopulateUnlockedCharacter(string charID)
    {
        // A null ID returns before any UI is touched.
        if (charID == null)
            return;

        nameField.text = CharacterArtLoader.GetArtObj(charID).name;
        currentCharacterID = charID;

        currentCharArt = CharacterArtLoader.GetArtObj(charID);
        var baseChar = Instantiate(currentCharArt.artObj.characterArtLevels[0].artGO.transform.GetChild(0).gameObject);
        baseChar.transform.SetParent(characterContainer, false);
        baseChar.transform.localScale *= charScale;

        for (int i = 0; i < rarityLabels.Length; i++)
        {
            rarityLabels[i].SetActive((int)currentCharArt.characterRarity == i);
            rarityBackgrounds[i].SetActive((int)currentCharArt.characterRarity == i);
            rarityEggs[i].SetActive((int)currentCharArt.characterRarity == i);
        }

        IcyUtils.ChangeLayersRecursively(baseChar, LayerMask.NameToLayer("UI"));
    }

    private void ShowRateUsPanel()
    {
        if (RateUsPanel.instance.ShouldShow())
        {
            PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.RateUsEnjoy);
        }
    }
    
    public void ClaimCharacter()
    {
        var length = characterContainer.childCount;
        for (int i = 0; i < length; i++)
        {
            //Destroy Children
            Destroy(characterContainer.GetChild(i).gameObject);
        }

        var prevScreen = PanelManager.Instance.NavigateBack();
        PanelManager.Instance.EnableScreen(PanelID.MainNav);

        // Unless back navigation returned the default PanelID or the shop, the view switches to
        // the egg screen with only the egg and main nav panels enabled.
        if (prevScreen != default(PanelID) && prevScreen != PanelID.Shop)
        {
            PanelManager.Instance.EnableOnlyScreens(new PanelID[] { PanelID.Egg, PanelID.MainNav });
            FishTank.instance.SetFishtankCamera(CameraPositions.Eggs);
            ScreenScroller.Instance.SetCurrentPanel(PanelID.Egg);
        }

        // Invoke finds the method by name, so renaming ShowRateUsPanel would silently break this
        // call; the popup still appears only if RateUsPanel.ShouldShow allows it.
        Invoke("ShowRateUsPanel", 2f);
    }
    
    public void UseCharacterNow()
    {
        var length = characterContainer.childCount;
        for (int i = 0; i < length; i++)
        {
            //Destroy Children
            Destroy(characterContainer.GetChild(i).gameObject);
        }

        // Needs CharacterSelect.instance to exist; it stores the selection and moves its tick.
        CharacterSelect.instance.SelectCharacter(currentCharArt.name);
        
        Invoke("ShowRateUsPanel", 2f);
    }
}
