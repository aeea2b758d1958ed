using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Marks a coin of a shooter stage: it keeps its own value and makes no pickup sound.
    /// </summary>
    public class CDralaviaShooterFinalCoin : MonoBehaviour
    {
    }
}
