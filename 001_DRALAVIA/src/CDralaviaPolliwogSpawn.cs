/*
 * Drops waves of falling polliwogs at the player's x. DoSpawn moves the spawner horizontally and
 * arms a wave. Update creates one polliwog per interval, only in SeasonA, and keeps each in a list
 * that polliwogs leave through RemovePolliwog. Start sets the static Instance that polliwogs use
 * to reach the spawner.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDralaviaPolliwogSpawn : MonoBehaviour
{
    public GameObject m_polliwogPrefab;
    public float m_spawnRate = 0.2f;
    public float m_xPosDifference = 0.5f;
    public float m_spawnOffset;

    int m_spawnCount;
    int m_spawned;

    bool m_spawn;

    float m_waitTimer;

    public static CDralaviaPolliwogSpawn Instance = null;

    [SerializeField]
    List<CDralaviaPolliwog> m_polliwogs;

    // Use this for initialization
    void Start()
    {
        m_polliwogs = new List<CDralaviaPolliwog>();

        Instance = this;
    }

    public void DoSpawn(int _count, Vector3 _spawnPos)
    {
        transform.position = new Vector3(_spawnPos.x, transform.position.y, 0);

        m_spawnCount = _count;
        m_spawn = true;

        // The first drop waits m_spawnRate plus a random shift within ±m_spawnOffset; with 0.2 and
        // 0.05, the wait is 0.15 to 0.25 s.
        m_waitTimer = Time.time + m_spawnRate + Random.Range(-m_spawnOffset, m_spawnOffset);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_spawn)
        {
            // Outside SeasonA the deadline stays as it is, so an overdue spawn fires on the first
            // SeasonA frame.
            if (DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonA))
            {
                if (m_waitTimer <= Time.time)
                {
                    if (m_spawnCount > 0)
                    {
                        Vector3 pos = transform.position;
                        pos.x = DRALAVIA.CDralaviaGameManager.GetInstance().Player.transform.position.x;
                        var obj = Instantiate(m_polliwogPrefab, pos, Quaternion.identity);
                        obj.GetComponent<CDralaviaPolliwog>().Init(Vector3.zero);
                        m_waitTimer = Time.time + m_spawnRate + Random.Range(-m_spawnOffset, m_spawnOffset);

                        m_spawned++;

                        m_polliwogs.Add(obj.GetComponent<CDralaviaPolliwog>());

                        // The wave ends after m_spawnCount drops, and the counter resets for the
                        // next DoSpawn.
                        if (m_spawned >= m_spawnCount)
                        {
                            m_spawn = false;
                            m_spawned = 0;
                        }
                    }
                }
            }
        }
    }

    public void DestroyAllPolliwogs()
    {
        m_spawn = false;

        // Iterates backward because each DestroyPolliwog calls RemovePolliwog, which shrinks this
        // list.
        for (int i = m_polliwogs.Count - 1; i >= 0; i--)
        {
            m_polliwogs[i].DestroyPolliwog();
        }

        m_polliwogs.Clear();
    }

    public void RemovePolliwog(CDralaviaPolliwog _polliwog)
    {
        m_polliwogs.Remove(_polliwog);
    }
}
