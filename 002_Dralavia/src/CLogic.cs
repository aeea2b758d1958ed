/*
 * Base class for a unit of game logic that may own a Unity scene. Subclasses override the virtual
 * hooks, while OnLoad loads the scene and OnEnd unloads it when SceneAutoRemove is set. Each
 * instance adds its type name to the manager's LogicInstances when constructed and removes it in
 * the finalizer. OnRemove fires the remove delegate and returns the stored result.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class CLogicResult
{
    public CLogicResult()
    {

    }
}

public class CLogic
{
    private string m_Identifier;
    private string m_Scene;
    private CLogicResult m_Result = null;

    private bool m_ForceCleanup = false;

    public bool m_bStarted = false;
    public bool m_bScreenInit = false;
    public bool m_bDoStart = false;
    public bool m_bOnlyDirectRemove = false;

    private bool m_SceneAutoRemove = true;

    private CDralaviaGenericDelegate<System.Action<CLogic>> m_OnLogicRemove = null;

    public CLogic()
    {
        m_bScreenInit = true;
        CDralaviaDebug.Log(ToString(), CDralaviaLogType.LOGIC);
        if(CLogicManager.Instance != null)
        {
            // Adds one entry per instance, so a type created twice is listed twice.
            CLogicManager.Instance.LogicInstances.Add(GetType().ToString());
        }
    }

    ~CLogic()
    {
        CDralaviaDebug.Log("~" + ToString(), CDralaviaLogType.LOGIC);
        if(CLogicManager.Instance != null)
        {
            CLogicManager.Instance.LogicInstances.Remove(GetType().ToString());
        }
    }

    //PostConstruct
    public virtual void OnPostConstruct()
    {
    }

    //OnParams
    public virtual void OnParams(CLogicParams _Params)
    {
        // A null params object leaves Identifier unchanged.
        if(_Params != null)
        {
            m_Identifier = _Params.m_Identifier;
        }
    }

    //OnLoad
    public virtual void OnLoad()
    {
        // With SceneAutoRemove off, a scene that is already loaded is reused instead of loaded
        // again.
        if(SceneAutoRemove || !SceneManager.GetSceneByName(Scene).IsValid())
        {
            LoadScene();
        }
    }

    public void LoadScene()
    {
        if(!string.IsNullOrEmpty(m_Scene) && CLogicManager.Instance != null)
        {
            // Loads additively when other logics are registered; otherwise the load replaces all
            // open scenes.
            if(CLogicManager.Instance.NumLogics > 1)
            {
                SceneManager.LoadScene(m_Scene, LoadSceneMode.Additive);
            }
            else
            {
                SceneManager.LoadScene(m_Scene, LoadSceneMode.Single);
            }

            // Called right after the load request, which Unity finishes only in a later frame.
            OnSceneLoaded();
        }
    }

    //OnSceneLoaded
    public virtual void OnSceneLoaded()
    {
    }

    //OnStart
    public virtual void OnStart()
    {
    }

    //OnUpdate
    public virtual void OnUpdate()
    {
    }

    //PostUpdate
    public virtual void PostUpdate()
    {
    }

    //OnEnd
    public virtual void OnEnd()
    {
        if(SceneAutoRemove)
        {
            UnloadScene();
        }
    }

    public void UnloadScene()
    {
        if(!string.IsNullOrEmpty(m_Scene))
        {
            SceneManager.UnloadScene(m_Scene);
        }
    }

    //OnRemove
    public virtual CLogicResult OnRemove()
    {
        // call delegate
        if(m_OnLogicRemove != null && m_OnLogicRemove.Valid)
        {
            m_OnLogicRemove.Invoke(this);
        }

        // Null unless Result was set.
        return m_Result;
    }

    //OnChildLogicRemoved
    public virtual void OnChildLogicRemoved(CLogicResult _Result)
    {
    }

    public bool SceneAutoRemove
    {
       get { return m_SceneAutoRemove; }
       set { m_SceneAutoRemove = value; }
    }

    public bool ForceCleanupAfterRemove
    {
        get { return m_ForceCleanup; }
        set { m_ForceCleanup = value; }
    }

    public CLogicResult Result
    {
        get { return m_Result; }
        set { m_Result = value; }
    }

    public string Scene
    {
        get { return m_Scene; }
        set { m_Scene = value; }
    }

    public string Identifier
    {
        get { return m_Identifier; }
        set { m_Identifier = value; }
    }

    public CDralaviaGenericDelegate<System.Action<CLogic>> OnLogicRemove
    {
        get { return m_OnLogicRemove; }
        set { m_OnLogicRemove = value; }
    }
}
