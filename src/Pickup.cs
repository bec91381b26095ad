using UnityEngine;

public abstract class Pickup : MonoBehaviour
{

    protected virtual void Awake()
    {
        IcyUtils.ChangeLayersRecursively(this.gameObject, LayerMask.NameToLayer("Pickup"));
    }

    [SerializeField] protected string audioName = null;

    protected abstract void OnEnable();

    // Update is called once per frame

    protected abstract void Update();

    /// <summary>
    /// Acktuell colection state
    /// </summary>
    public virtual void Collect()
    {
        if (!string.IsNullOrEmpty(audioName)) { AudioController.Play(audioName); }
    }
}
