/*
 * An empty marker whose transform serves as a volume slider handle.
 */
using UnityEngine;

public class CDralaviaSliderIndicator : MonoBehaviour
{

}
