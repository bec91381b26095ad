/*
 * Base for labels that finds the Text on its own object in Awake; subclasses overriding Awake need
 * base.Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Label base, so the game label can easily set its value.
/// </summary>
public class UILabelBase : MonoBehaviour {
    protected Text LabelText;

    protected virtual void Awake() {
        this.LabelText = GetComponent<Text>();

        // Fails at load and names the object when no Text is attached.
        if (this.LabelText == null) {
            throw new UnityException("Could not find Text component attached to '" + gameObject.name + "'");
        }
    }
}
