/*
 * Currency display bound to the coins currency type.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDInvCoins : HUDInvCurrency
{
  protected override Inventory.CurrencyTypes CurrencyType
  {
    get { return Inventory.CurrencyTypes.Coins; }
  }
}
