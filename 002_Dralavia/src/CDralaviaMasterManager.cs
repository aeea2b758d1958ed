using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns every manager. It is created on first use together with a persistent updater object, which
/// ticks the managers each frame in the order they were added.
/// </summary>
public class CDralaviaMasterManager
{
    private static CDralaviaMasterManager s_Instance = null;

    private List<CDralaviaManagerBase> m_Managers = new List<CDralaviaManagerBase>();

    public static CDralaviaMasterManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CDralaviaMasterManager();

                GameObject updater = new GameObject(CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
                Object.DontDestroyOnLoad(updater);
                updater.AddComponent<CDralaviaMasterManagerUpdater>().Master = s_Instance;
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// The manager is in the list before OnAddManager runs, so Get finds it from inside that hook.
    /// </summary>
    public T AddManager<T>(string _Name) where T : CDralaviaManagerBase, new()
    {
        T manager = new T();
        m_Managers.Add(manager);
        CDralaviaDebug.Log("AddManager: " + _Name);
        manager.AddManagerInternal();
        return manager;
    }

    public T Get<T>() where T : CDralaviaManagerBase
    {
        foreach (CDralaviaManagerBase manager in m_Managers)
        {
            if (manager is T)
            {
                return (T)manager;
            }
        }
        return null;
    }

    /// <summary>
    /// Removes every manager, the last added first.
    /// </summary>
    public void OnApplicationQuit()
    {
        CDralaviaDebug.Log("OnApplicationQuit: removing " + m_Managers.Count + " managers");
        for (int i = m_Managers.Count - 1; i >= 0; --i)
        {
            CDralaviaManagerBase manager = m_Managers[i];
            m_Managers.RemoveAt(i);
            manager.RemoveManagerInternal();
        }
    }

    // Counted loops, so a manager added during a tick is ticked in the same frame.
    internal void UpdateManagers(float _TimeElapsed)
    {
        for (int i = 0; i < m_Managers.Count; ++i)
        {
            m_Managers[i].UpdateManagerInternal(_TimeElapsed);
        }
    }

    internal void LateUpdateManagers()
    {
        for (int i = 0; i < m_Managers.Count; ++i)
        {
            m_Managers[i].LateUpdateManagerInternal();
        }
    }
}
