/*
 * Land stops the sprite's Animator so the swapped bride sprite stays, runs the controller's
 * AfterCatch, then deactivates this object.
 */
using UnityEngine;

public class CDralaviaBride : MonoBehaviour
{
    public Sprite               m_rickBride;
    public SpriteRenderer       m_rickSpriteRenderer;
    public CDralaviaMarryMeController m_marryCntr;

    public void Land()
    {
        m_rickSpriteRenderer.GetComponent<Animator>().enabled = false;
        m_rickSpriteRenderer.sprite = m_rickBride;
        m_marryCntr.AfterCatch();
        gameObject.SetActive(false);
    }
}
