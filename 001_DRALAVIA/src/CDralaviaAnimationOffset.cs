/*
 * On start, plays the love-sign animation on layer 0 from normalized time m_offset.
 */
using UnityEngine;

public class CDralaviaAnimationOffset : MonoBehaviour
{
    public float m_offset = 0.5f;

	// Use this for initialization
	void Start ()
    {
        GetComponent<Animator>().Play("Retro_MarryMe_LoveSign", 0, m_offset);
	}
}
