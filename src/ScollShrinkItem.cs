/*
 * Sets a menu item's scale from a factor, optionally passing the factor to an animator. It
 * deactivates the target when the factor is -0.5 or lower.
 */
using UnityEngine;

public class ScollShrinkItem : MonoBehaviour {

	[SerializeField]
	private bool scaleShrink = true;
	[SerializeField]
	private bool animateShrink = false;
	[SerializeField]
	private bool disableOffScreen = true;
	public Animator anim = null;
	public Transform scaleTarget = null;

	[HideInInspector]
	public Transform itemTransform = null;
	private Vector3 defaultScale = Vector3.zero;

	void Awake()
	{
		if(!scaleTarget)
			scaleTarget = transform;
		itemTransform 	= transform;
		// The default scale is always one, not the target's starting scale.
		defaultScale 	= Vector3.one;
	}

	public void SetScale(float scale)
	{
		// At or below -0.5 the item counts as off screen; if disableOffScreen is false, the target
		// is left unchanged.
		if(scale <= -0.5f)
		{
			if(scaleTarget.gameObject.activeSelf && disableOffScreen)
			{
				scaleTarget.gameObject.SetActive(false);
			}
		}
		else
		{
			if(!scaleTarget.gameObject.activeSelf && disableOffScreen)
			{
				scaleTarget.gameObject.SetActive(true);
			}

			// Scaling only applies to an active target, so a target that stays inactive keeps its
			// old scale.
			if(scaleTarget.gameObject.activeSelf)
			{
				if(animateShrink)
					anim.SetFloat("Scale", scale);
				if(scaleShrink)
					scaleTarget.localScale = defaultScale * scale;
			}
		}
	}
}
