/*
 * The round's health (hunger) bar: it fills to the player's health over maxHealth whenever the
 * health changes, and plays its burst when the fish evolves.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public static HealthBar instance = null;

    [SerializeField] private Image fillImage;
    [SerializeField] private ParticleSystem evolvePFX;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        Player.OnHealthChanged += HealthChanged;
        if (Player.instance != null)
            HealthChanged(Player.instance.Health, Player.instance.Health);
    }

    private void OnDisable()
    {
        Player.OnHealthChanged -= HealthChanged;
    }

    private void HealthChanged(float oldHealth, float newHealth)
    {
        fillImage.fillAmount = Player.instance.maxHealth > 0f ? newHealth / Player.instance.maxHealth : 0f;
    }

    public void PlayEvolvePFX()
    {
        evolvePFX.Play(true);
    }
}
