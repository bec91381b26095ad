/*
 * Builds a row of frenzy strips by cloning a template, then lights the first N of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrenzyUI : MonoBehaviour
{
  public static FrenzyUI instance = null;

  [SerializeField] private FrenzyStrip frenzyStripContainer;

  private FrenzyStrip[] frenzyStripObjects;
  private int UICount;

  private void Awake()
  {
    instance = this;
  }

  public void Init(int count)
  {
    frenzyStripObjects = new FrenzyStrip[count];

    // The template itself is slot 0, so count must be at least 1; the other slots are clones under
    // the same parent.
    frenzyStripObjects[0] = frenzyStripContainer;
    for (int i = 1; i < count; i++)
      frenzyStripObjects[i] = Instantiate(frenzyStripContainer.gameObject, frenzyStripContainer.transform.parent).GetComponent<FrenzyStrip>();

    UICount = count;
  }

  public void SetEnabledStrips(int count)
  {
    for (int i = 0; i < UICount; i++)
      frenzyStripObjects[i].Toggle(i < count);
  }
}
