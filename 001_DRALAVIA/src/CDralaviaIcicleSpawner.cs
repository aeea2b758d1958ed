/*
 * Keeps one slot per child transform of the spawner and places icicles in free slots. Start builds
 * the empty slot array and places the four assigned icicles. ResetIcicle frees the destroyed
 * icicle's slot before picking a new one, so it may land where it was. Slots hold the icicle's
 * parent object, and it is the parent that gets moved.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDralaviaIcicleSpawner : MonoBehaviour
{
    List<CDralaviaIcicle> m_icicles;

    [SerializeField]
    GameObject[] m_positions;

    public GameObject m_icicleA;
    public GameObject m_icicleB;
    public GameObject m_icicleC;
    public GameObject m_icicleD;

    // Use this for initialization
    void Start()
    {
        // Sized by the child count, so each child transform is one spawn point; all slots start
        // empty.
        m_positions = new GameObject[transform.childCount];

        SetIcicle(GetFreePosition(), m_icicleA);
        SetIcicle(GetFreePosition(), m_icicleB);
        SetIcicle(GetFreePosition(), m_icicleC);
        SetIcicle(GetFreePosition(), m_icicleD);
    }

    public void ResetIcicle(GameObject _obj)
    {
        var icicleHyena = _obj.GetComponent<CDralaviaIcicleHyena>();
        if (icicleHyena)
        {
            RemoveIcicle(_obj);
            SetIcicle(GetFreePosition(), _obj);
        }
    }

    void RemoveIcicle(GameObject _obj)
    {
        for (int i = 0; i < m_positions.Length; i++)
        {
            if (m_positions[i] == _obj.transform.parent.gameObject)
            {
                m_positions[i] = null;
                break;
            }
        }
    }

    /// <summary>
    /// Tries up to 21 random slots, then scans for the first empty one.
    /// </summary>
    int GetFreePosition()
    {
        int i = -1;

        int count = 20;
        bool found = false;

        while (true)
        {
            i = Random.Range(0, m_positions.Length);
            if (!m_positions[i])
            {
                found = true;
                break;
            }
            count--;
            if (count < 0)
            {
                break;
            }
        }

        if (!found)
        {
            for (int j = 0; j < m_positions.Length; j++)
            {
                if (!m_positions[j])
                {
                    i = j;
                    break;
                }
            }
        }

        return i;
    }

    /// <summary>
    /// Ignores indices outside the array and a missing icicle.
    /// </summary>
    void SetIcicle(int _pos, GameObject _icicle)
    {
        if (_pos > -1 && _pos < m_positions.Length && _icicle)
        {
            m_positions[_pos] = _icicle.transform.parent.gameObject;
            _icicle.transform.parent.position = transform.GetChild(_pos).position;
        }
    }
}
