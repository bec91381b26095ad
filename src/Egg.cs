using UnityEngine;
using System;

/// <summary>
/// This class excualsively deals with the Egg data object. This is saved within the player save data.
/// It stores the unlocking time and the rarity.
/// </summary>
[Serializable]
public class Egg
{
	//The possible egg rarities to be instatiated when an egg is requested.
	public enum Rarity
    {
		Common = 0,
		Rare = 1,
		Epic = 2,
		Spooky = 3,
        Count = 4,
	}
	
	//The time this egg will be unlocked after hatch button is pressed in hatch screen.
	public DateTime unlockTime;

	//String form of the unlock time, used for serialization.
	public string unlockTimeStr;

	//The rarity of the egg object
	public Egg.Rarity eggRarity;
	
	//The egg's ID to refer to in the fishtank.
	public int ID;

	/// <summary>
	/// Stores the unlock time as a string and serializes the egg to JSON.
	/// </summary>
	/// <returns>The JSON representation of the egg.</returns>
	public string Serialize()
	{
		unlockTimeStr = unlockTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return JsonUtility.ToJson(this);
	}

	/// <summary>
	/// Used by the JSON ParseEggInformation to instatiate the Egg.
	/// </summary>
	public void Init()
	{
		//Internally, sets the unlocking time based on the rarity and a saved string.
		unlockTime = DateTime.Parse(unlockTimeStr, System.Globalization.CultureInfo.InvariantCulture);
		//Takes into account when players quit the game, and the time already passed.
		if ((unlockTime - TimeValidator.Instance.GetRealTime()).TotalMinutes > SettingsContainer.Get.unlockTimers[(int)eggRarity])
        {
            unlockTime = TimeValidator.Instance.GetRealTime().AddMinutes(SettingsContainer.Get.unlockTimers[(int)eggRarity]);
		}
	}
}
