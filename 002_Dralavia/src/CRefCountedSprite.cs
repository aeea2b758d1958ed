using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CRefCountedSprite
{
    [SerializeField]
    private int m_RefCount;
    [SerializeField]
    private Sprite m_Sprite;

    public int RefCount { get { return m_RefCount; } }
    public Sprite Sprite { get { return m_Sprite; } }

    /// <summary>
    /// Starts at one reference, held by the creator.
    /// </summary>
    public CRefCountedSprite(Sprite _Sprite)
    {
        m_RefCount = 1;
        m_Sprite = _Sprite;
    }

    /// <summary>
    /// Returns true once the count is zero or below, and on every later call; releasing the sprite
    /// is left to the caller.
    /// </summary>
    public bool DecRefCount()
    {
        // Decrement ref count.
        m_RefCount--;

        // Sign off for destructions in case ref count has reached zero.
        if (m_RefCount <= 0)
            return true;

        // Return false otherwise.
        return false;
    }
    public void IncRefCount()
    {
        // Increment ref count.
        m_RefCount++;
    }
}
