// Stands for Unity Standard Assets' image effects: BlurOptimized, a camera component whose blur is turned on and
// off through `enabled` (from Behaviour). Nothing is drawn here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour { }
}
