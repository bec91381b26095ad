/*
 * Shows one inventory currency in a Text and rewrites it whenever that currency changes.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class HUDInvCurrency : MonoBehaviour
{
    [SerializeField] private Text valueText;

    protected abstract Inventory.CurrencyTypes CurrencyType { get; }

    protected virtual void Awake()
    {
        if (valueText == null) valueText = GetComponent<Text>();
    }

    protected virtual void OnEnable()
    {
        Inventory.OnCurrencyChanged += CurrencyChanged;
        Refresh(Inventory.Currencies.Get(CurrencyType));
    }

    protected virtual void OnDisable()
    {
        Inventory.OnCurrencyChanged -= CurrencyChanged;
    }

    private void CurrencyChanged(Inventory.CurrencyTypes type, int value)
    {
        if (type == CurrencyType) Refresh(value);
    }

    protected virtual void Refresh(int value)
    {
        if (valueText != null) valueText.text = value.ToString();
    }
}
