/*
 * Screen flash overlay that sets its Image colour and fades its alpha to zero over the given
 * seconds, or plays a named animation.
 */
using UnityEngine.UI;
using UnityEngine;

public class WhiteFlash : MonoBehaviour
{
    private Image m_whiteFlashImg;
    private Animator m_anim;

    private float flashTime;

    public static WhiteFlash instance = null;

    private void Awake()
    {
        instance = this;

        m_whiteFlashImg = GetComponent<Image>();        
        m_anim = GetComponent<Animator>();
    }

    public void Flash(float time)
    {
        m_whiteFlashImg.color = Color.white;
        m_whiteFlashImg.canvasRenderer.SetAlpha(1);
        // Passing false for ignoreTimeScale makes the fade follow scaled time, so it pauses while
        // the time scale is 0.
        m_whiteFlashImg.CrossFadeAlpha(0, time, false);
    }

    public void FlashColour(float time, Color _col)
    {
        m_whiteFlashImg.color = _col;
        m_whiteFlashImg.canvasRenderer.SetAlpha(1);
        m_whiteFlashImg.CrossFadeAlpha(0, time, false);
    }

    public void PlayFlashAnim(string animName)
    {
        m_anim.Play(animName);
        Debug.Log("Intro sequence play flash!");
    }

    void Update()
    {  
        // The image stays enabled only while its colour's alpha, as set by Flash or FlashColour,
        // is above 0.003, so a transparent colour hides it.
        m_whiteFlashImg.enabled = m_whiteFlashImg.color.a > 0.003; 
    }
}
