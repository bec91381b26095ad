/*
 * A Text label shown in the current language. The key is the English text (the label's own text
 * when no key is set); RefreshText looks it up again, starting from the label's original font and
 * size so repeated refreshes don't compound the size change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocTextLabel : UILabelBase
{
    public LocManager.Categories Category = LocManager.Categories.Menu;
    public string englishText = string.Empty;

    Font originalFont;
    int originalFontSize;
    bool initialised;

    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    void Start()
    {
        RefreshText();
    }

    void Init()
    {
        if (initialised) return;
        if (LabelText == null) LabelText = GetComponent<Text>();
        if (LabelText == null) return;

        if (string.IsNullOrEmpty(englishText)) englishText = LabelText.text;
        originalFont = LabelText.font;
        originalFontSize = LabelText.fontSize;
        initialised = true;
    }

    public void RefreshText()
    {
        Init();
        if (!initialised || LocManager.Instance == null) return;

        LabelText.fontSize = originalFontSize;
        if (!LocManager.Instance.SetText(LabelText, Category, englishText, originalFont))
        {
            LabelText.text = englishText;
            LabelText.font = originalFont;
        }
    }
}
