/*
 * Sells fish food for coins from a shop entry, charging only for the part that fits under the fish
 * food cap. Awake fills in the quantity and price labels. Purchase then checks the remaining room,
 * charges coins, shows a popup and updates the inventory.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishFoodPurchase : MonoBehaviour
{
	[SerializeField] private int fishFoodToBuy;
	[SerializeField] private int costInCoins;
	[Header("References")]
	[SerializeField] private Text descriptionText;
	[SerializeField] private Text coinsText;

	private void Awake()
	{
		// The quantity label is optional, but the price label must be assigned.
		if(descriptionText)
		{
			descriptionText.text = fishFoodToBuy.ToString();
		}

		coinsText.text = costInCoins.ToString();
	}

	public void Purchase()
	{
		// The amount actually bought is the room left under the cap, limited to the pack size.
		int fishFoodToAdd = Mathf.Min(Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood_Max) - Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood), fishFoodToBuy);
		if(fishFoodToAdd == 0)
		{
			int foodMax = Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood_Max);
			PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Purchase Failed", null, "You already have " + foodMax + "/" + foodMax + " FISH FOOD", "Okay!", PopupWindowContainer.PopupIDs.SingleOption));
			return;
		}
		// The price scales with the amount bought and is rounded up. For example, a pack of 3 for
		// 10 coins with room for 2 gives 2*10/3 = 6.67, so 7 coins are charged.
		float moneyCost = (float)fishFoodToAdd * costInCoins / fishFoodToBuy;
		if(Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, Mathf.CeilToInt(moneyCost), true))
		{
			PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Purchase Successful", null, "Purchased " + fishFoodToAdd + " FISH FOOD", "Okay!", PopupWindowContainer.PopupIDs.SingleOption));
			int newFoodAmount = Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood) + fishFoodToAdd;
			int foodMax = Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood_Max);
			Debug.Log(Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood_Max));
			if(newFoodAmount > foodMax)
			{
				Inventory.Currencies.Set(Inventory.CurrencyTypes.FishFood, foodMax, true);
			} else
			{
				Inventory.Currencies.Set(Inventory.CurrencyTypes.FishFood, newFoodAmount, true);
			}
		} else
		{
			Debug.LogError("Can't afford " + fishFoodToBuy + " fish food, and this is not currently handled", gameObject);
		}
	}
}
