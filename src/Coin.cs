/*
 * A pickup that, when collected, goes back to the object pool, credits coinsValue coins, plays a
 * particle effect and a sound at its position, and gives the player 0.2 health.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Coin : Pickup
{


    [SerializeField] private int coinsValue = 0;

    [SerializeField] private GameObject coinPFX;


    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
    }

    protected override void Update()
    {
    }

    public override void Collect()
    {
        // The base call plays audioName when it is set, in addition to the Coin_Pickup sound
        // played below.
        base.Collect();
        ObjectPool.Recycle(gameObject);

        Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, coinsValue, false);
        PFXPool.instance.PlayPFX(coinPFX, transform.position, null);

        Player.instance.Health += 0.2f;
        AudioController.Play("Coin_Pickup");
    }
}
