/*
 * The short sequence that opens each round: Init shows the intro objects, plays the intro
 * animation from its start and the screen flash, then hides them again after introDuration seconds.
 */
using UnityEngine;

public class IntroSequence : MonoBehaviour
{
    public static IntroSequence instance = null;

    [SerializeField] private GameObject introRoot;
    [SerializeField] private Animator introAnimator;
    [SerializeField] private string introState = "Intro";
    [SerializeField] private string flashState;
    [SerializeField] private float introDuration = 1.5f;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        CancelInvoke("Finish");
        introRoot.SetActive(true);
        if (introAnimator != null)
            introAnimator.Play(introState, 0, 0f);
        WhiteFlash.instance.PlayFlashAnim(flashState);
        Invoke("Finish", introDuration);
    }

    private void Finish()
    {
        introRoot.SetActive(false);
    }
}
