using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FishPodium : MonoBehaviour 
{
	/// <summary>
	/// Transform where eggs will be placed in a podium
	/// </summary>
	public Transform eggLocator;

	/// <summary>
	/// The reference to the egg currently on the podium, DO NOT change this, you can assign an initial value
	/// And change it indirectly through "placeEgg"
	/// </summary>
	[HideInInspector]
	public int eggID = -1;

	/// <summary>
	/// The reference to the stage this podium is in.
	/// </summary>
	[HideInInspector]
	public TankStage stage;

	/// <summary>
	/// Private check to ensure the podium has been initialized
	/// </summary>
	private bool initialized = false;

	/// <summary>
	/// Animator reference to each egg mesh (there should be on per rarity)
	/// </summary>
	[HideInInspector]
	public Animator[] EggAnimator = new Animator[4];

	public void Init(TankStage _stage)
	{
		this.stage = _stage;
		//Set the initial eggID only once
		if (!initialized)
		{
			//Initialize the property
			initialized = true;	

			List<Animator> animatorList = new List<Animator>();
			for (int i = 0; i < FishTank.instance.eggPrefabs.Length; i++)
			{
				GameObject eggObject = GameObject.Instantiate(FishTank.instance.eggPrefabs[i], eggLocator, false);
				eggObject.transform.localPosition = Vector3.zero;
				animatorList.Add(eggObject.GetComponent<Animator>());
			}
			this.EggAnimator = animatorList.ToArray();
		}
	}

	[EnumAction(typeof(CameraPositions))]
	public void OnClick(int _position)
	{
		if (FishTank.instance.GetEggByID(eggID) == null || PanelManager.Instance.IsScreenEnabled(PanelID.HatchScreen))
		{
			//Do not do anything - too late or early for interaction.
			return;
		}

		HatchingUI.instance.Init(FishTank.instance.GetEggByID(eggID));
		PanelManager.Instance.SwitchToScreen(PanelID.Egg, PanelID.HatchScreen);
		PanelManager.Instance.DisableScreen(PanelID.MainNav);
		FishTank.instance.SetFishtankCamera((CameraPositions)_position);

		if (FTUEManager.instance.CompleteFTUEScreenIfNecessary())
        {
            FishTank.instance.GetTankFish(0).ForceLastCollectionTime(TimeValidator.Instance.GetRealTime().AddMinutes(-100));
        }
	}
}
