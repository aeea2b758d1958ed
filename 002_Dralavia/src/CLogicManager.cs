using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the screen logics. AddLogic and RemoveLogic only queue commands; the queue is worked off at
/// the start of the next update, in order, so a logic can add or remove logics from its own hooks.
/// Added: OnPostConstruct, OnParams, counted in NumLogics, OnLoad. Started once its screens are
/// registered and its scene is loaded. Removed: its children, OnEnd, OnRemove, then the parent's
/// OnChildLogicRemoved with the result.
/// </summary>
public class CLogicManager : CDralaviaManagerBase
{
    private static CLogicManager s_Instance = null;

    private List<CLogic> m_Logics = new List<CLogic>();
    private List<CLogicCommand> m_Commands = new List<CLogicCommand>();

    // A logic added while another logic's hook runs becomes that logic's child.
    private Dictionary<CLogic, CLogic> m_Parents = new Dictionary<CLogic, CLogic>();
    private CLogic m_RunningLogic = null;

    private List<string> m_LogicInstances = new List<string>();

    public static CLogicManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// Type names of the live CLogic objects, kept by the CLogic constructor and finalizer.
    /// </summary>
    public List<string> LogicInstances
    {
        get { return m_LogicInstances; }
    }

    public int NumLogics
    {
        get { return m_Logics.Count; }
    }

    protected override void OnAddManager()
    {
        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        m_Commands.Clear();
        m_Logics.Clear();
        m_Parents.Clear();
        s_Instance = null;
    }

    public T AddLogic<T>() where T : CLogic, new()
    {
        return AddLogic<T>(null);
    }

    public T AddLogic<T>(CLogicParams _Params) where T : CLogic, new()
    {
        T logic = new T();
        if (m_RunningLogic != null)
        {
            m_Parents[logic] = m_RunningLogic;
        }
        QueueCommand(CLogicCommand.ECommand.ADD, logic, _Params);
        return logic;
    }

    /// <summary>
    /// Null or a logic that is not running is ignored when the command is worked off.
    /// </summary>
    public void RemoveLogic(CLogic _Logic)
    {
        QueueCommand(CLogicCommand.ECommand.REMOVE, _Logic, null);
    }

    public T GetLogic<T>() where T : CLogic
    {
        foreach (CLogic logic in AllLogics())
        {
            if (logic is T)
            {
                return (T)logic;
            }
        }
        return null;
    }

    public CLogic GetLogic(string _TypeName)
    {
        foreach (CLogic logic in AllLogics())
        {
            if (logic.GetType().ToString() == _TypeName)
            {
                return logic;
            }
        }
        return null;
    }

    public CLogic GetLogicBySceneName(string _SceneName)
    {
        foreach (CLogic logic in AllLogics())
        {
            if (logic.Scene == _SceneName)
            {
                return logic;
            }
        }
        return null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        ExecuteCommands();

        foreach (CLogic logic in m_Logics.ToArray())
        {
            if (!logic.m_bStarted && logic.m_bDoStart && logic.m_bScreenInit && IsSceneLoaded(logic))
            {
                logic.m_bDoStart = false;
                logic.m_bStarted = true;
                // A game screen's logic (not a GUI overlay) makes its scene the active one, which
                // the screens read as the current one and where new objects go.
                if (!(logic is CLogicUGui) && !string.IsNullOrEmpty(logic.Scene))
                {
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(logic.Scene));
                }
                CDralaviaDebug.Log("StartLogic: " + logic, CDralaviaLogType.LOGIC);
                CLogic previous = m_RunningLogic;
                m_RunningLogic = logic;
                logic.OnStart();
                m_RunningLogic = previous;
            }

            if (logic.m_bStarted)
            {
                CLogic previous = m_RunningLogic;
                m_RunningLogic = logic;
                logic.OnUpdate();
                m_RunningLogic = previous;
            }
        }
    }

    protected override void OnLateUpdateManager()
    {
        foreach (CLogic logic in m_Logics.ToArray())
        {
            if (logic.m_bStarted)
            {
                CLogic previous = m_RunningLogic;
                m_RunningLogic = logic;
                logic.PostUpdate();
                m_RunningLogic = previous;
            }
        }
    }

    private void QueueCommand(CLogicCommand.ECommand _Command, CLogic _Logic, CLogicParams _Params)
    {
        CLogicCommand command = new CLogicCommand();
        command.Command = _Command;
        command.Logic = _Logic;
        command.Param = _Params;
        m_Commands.Add(command);
    }

    // Running logics first, then those still waiting in the queue.
    private IEnumerable<CLogic> AllLogics()
    {
        foreach (CLogic logic in m_Logics)
        {
            yield return logic;
        }
        foreach (CLogicCommand command in m_Commands)
        {
            if (command.Command == CLogicCommand.ECommand.ADD)
            {
                yield return command.Logic;
            }
        }
    }

    private static bool IsSceneLoaded(CLogic _Logic)
    {
        return string.IsNullOrEmpty(_Logic.Scene) || SceneManager.GetSceneByName(_Logic.Scene).isLoaded;
    }

    /// <summary>
    /// Commands queued by the hooks run here are worked off in the same pass.
    /// </summary>
    private void ExecuteCommands()
    {
        while (m_Commands.Count > 0)
        {
            CLogicCommand command = m_Commands[0];
            m_Commands.RemoveAt(0);

            if (command.Command == CLogicCommand.ECommand.ADD)
            {
                StartLogic(command.Logic, command.Param);
            }
            else
            {
                EndLogic(command.Logic);
            }
        }
    }

    private void StartLogic(CLogic _Logic, CLogicParams _Params)
    {
        CLogic previous = m_RunningLogic;
        m_RunningLogic = _Logic;

        _Logic.OnPostConstruct();
        _Logic.OnParams(_Params);
        // Counted before OnLoad, which picks a single or additive scene load from NumLogics.
        m_Logics.Add(_Logic);
        _Logic.OnLoad();
        _Logic.m_bDoStart = true;

        m_RunningLogic = previous;
    }

    private void EndLogic(CLogic _Logic)
    {
        if (_Logic == null || !m_Logics.Contains(_Logic))
        {
            return;
        }

        // Children go with their parent, unless they only leave through their own RemoveLogic.
        foreach (CLogic child in m_Logics.ToArray())
        {
            CLogic parent;
            if (m_Parents.TryGetValue(child, out parent) && parent == _Logic && !child.m_bOnlyDirectRemove)
            {
                EndLogic(child);
            }
        }

        m_Logics.Remove(_Logic);
        _Logic.OnEnd();
        CLogicResult result = _Logic.OnRemove();

        CLogic owner;
        if (m_Parents.TryGetValue(_Logic, out owner))
        {
            m_Parents.Remove(_Logic);
            if (m_Logics.Contains(owner))
            {
                owner.OnChildLogicRemoved(result);
            }
        }

        if (_Logic.ForceCleanupAfterRemove)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
