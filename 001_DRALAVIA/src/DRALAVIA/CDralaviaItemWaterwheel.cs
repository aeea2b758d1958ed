/*
 * Only exposes an Animator field and has no behaviour of its own.
 */
using UnityEngine;

namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaItemWaterwheel : MonoBehaviour
	{
        public Animator _animator;
    }
}
