using UnityEngine;

/// <summary>
/// Auto-scrolling camera of the shooter stages: it moves right at a fixed speed until it is
/// stopped, and never goes below its minimal height. The shooter character rides along as its
/// child.
/// </summary>
public class CDralaviaCameraMover : MonoBehaviour
{
    /// <summary>
    /// Scroll speed in units per second.
    /// </summary>
    public float m_moveSpeed = 2.0f;
    public float CameraMinimalYPos = 0.0f;
    public bool m_stopMove = false;

    void Update()
    {
        if (m_stopMove)
        {
            return;
        }

        Vector3 pos = transform.position;
        pos.x += m_moveSpeed * Time.deltaTime;
        pos.y = Mathf.Max(pos.y, CameraMinimalYPos);
        transform.position = pos;
    }

    /// <summary>
    /// Puts the camera at the given place (keeping its depth) and lets it scroll again.
    /// </summary>
    public void ResetTo(Vector3 _pos)
    {
        _pos.z = transform.position.z;
        transform.position = _pos;
        m_stopMove = false;
    }
}
