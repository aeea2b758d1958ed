/*
 * Logic base for Unity UI screens. CUGuiScreens join through AddScreen, and incoming UI events are
 * routed to overridable press, release and generic hooks, keyed by a CUGuiButtonData identifier or
 * the object name. When SceneAutoRemove is false, OnEnd deactivates the screens and stores them in
 * a static cache keyed by GuiScene. The next logic with that scene marks its screens ready in
 * OnLoad, then re-registers and reactivates them in OnStart. Logics can also join a static list to
 * hear button releases handled by other logics.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * \class   CLogicUGui
 * \date    31/08/2015
 * \brief   Logic base class with functionalities used for Unity's GUI system
 *
 *
 */
public class CLogicUGui : CLogic, IGuiCallbackReceiver
{
    //----------------------------------------------------------------------
    // Class Variables
    //----------------------------------------------------------------------

    // For reusing the GuiScene and GuiScreens within SceneAutoRemove=false logics
    private static Dictionary<string, CCachedSceneData> ms_CachedScenes = new Dictionary<string, CCachedSceneData>();

    /// <summary>
    /// Queried once per OnStart, and only when screens were not restored from the cache; a null
    /// function means the small-screen scaling never runs.
    /// </summary>
    private static System.Func<bool> s_CheckSmallScreenFunc;
    public static System.Func<bool> CheckSmallScreenFunc
    {
        get
        {
            return s_CheckSmallScreenFunc;
        }
        set
        {
            s_CheckSmallScreenFunc = value;
        }
    }

    /// <summary>
    /// Receivers hear OnUGuiGlobalButtonReleased for clicks handled by any other logic; OnEnd
    /// removes each logic again.
    /// </summary>
    private static List<CLogicUGui> ms_GlobalButtonReleasedRecieverList = new List<CLogicUGui>();



    //----------------------------------------------------------------------
    // Class methods
    //----------------------------------------------------------------------

    public static void DestroyCachedScenes()
    {
        // Unloads every cached GUI scene by name and empties the cache, so later OnLoad and
        // OnStart calls find nothing to restore.
        foreach (CCachedSceneData scene in ms_CachedScenes.Values)
            SceneManager.UnloadScene(scene.GuiScene);
        ms_CachedScenes.Clear();
    }


    //----------------------------------------------------------------------
    // Member Variables
    //----------------------------------------------------------------------

    private List<CUGuiScreen> m_GuiScreens = new List<CUGuiScreen>();



    //----------------------------------------------------------------------
    // Member Methods
    //----------------------------------------------------------------------

    public CLogicUGui()
        : base()
    {
        // Starts false; OnLoad raises it when cached screens are about to be restored.
        m_bScreenInit = false;
    }

    public override void OnParams(CLogicParams _Params)
    {
        // Nothing special.
        base.OnParams(_Params);
    }

    public override void OnLoad()
    {
        // Screens cached under the kept GuiScene are registered again in OnStart, so their logic
        // may start without waiting for a canvas to register.
        if (!SceneAutoRemove && ms_CachedScenes.ContainsKey(GuiScene))
            m_bScreenInit = true;

        base.OnLoad();
    }

    public override void OnStart()
    {
        // May reuse previously cached data
        bool bRestoredFromCache = false;
        // The entry is removed after restoring, so OnEnd can store a fresh one without tripping
        // its duplicate assert.
        if (!SceneAutoRemove && ms_CachedScenes.ContainsKey(GuiScene))
        {
            foreach (CUGuiScreen screen in ms_CachedScenes[GuiScene].GuiScreens)
            {
                // Attaches the cached screen to this logic and undoes the deactivation done in
                // OnEnd.
                screen.RegisterToLogic(this);
                screen.gameObject.SetActive(true);
            }
            ms_CachedScenes.Remove(GuiScene);
            bRestoredFromCache = true;
        }

        // Skipped when cached screens were restored, as those are already scaled.
        if (!bRestoredFromCache && s_CheckSmallScreenFunc != null && s_CheckSmallScreenFunc())
        {
            OnSmallScreenDevice();
        }

        base.OnStart();
    }

    public void RegisterToGlobalButtonReleasedRecieverList()
    {
        // The Contains check keeps repeated calls from adding the same logic twice, so each click
        // notifies it once.
        if (!ms_GlobalButtonReleasedRecieverList.Contains(this))
        {
            ms_GlobalButtonReleasedRecieverList.Add(this);
        }
    }

    public void DeRegisterToGlobalButtonReleasedRecieverList()
    {
        ms_GlobalButtonReleasedRecieverList.Remove(this);
    }

    public override void OnUpdate()
    {
        // Nothing special.
        base.OnUpdate();
    }

    public override void PostUpdate()
    {
        // Nothing special.
    }

    public override void OnEnd()
    {
        // Leaving the receiver list first means an ended logic gets no further release notices
        // from other logics.
        DeRegisterToGlobalButtonReleasedRecieverList();

        foreach (CUGuiScreen screen in GuiScreens)
        {
            // Destroyed Unity objects compare equal to null, so screens already torn down are
            // skipped here and below.
            if (screen != null && screen.gameObject != null)
            {
                screen.OnEnd();
            }
        }

        // Every screen gets OnEnd before any is unregistered or hidden.
        if (!SceneAutoRemove)
        {
            // deactivate screens by blackbox
            foreach (CUGuiScreen screen in GuiScreens)
            {
                if (screen != null && screen.gameObject != null)
                {
                    screen.UnregisterFromLogic();
                    screen.gameObject.SetActive(false);
                }
            }

            // cache data for future reuse
            CDralaviaDebug.Assert(!ms_CachedScenes.ContainsKey(GuiScene), "There is previously cached data for this GuiScene!");
            {
                // The cache holds this logic's list object itself, not a copy, so later changes to
                // that list also show in the cached entry.
                CCachedSceneData data = new CCachedSceneData();
                data.GuiScene = GuiScene;
                data.GuiScreens = GuiScreens;

                // Assigning through the indexer replaces an existing entry rather than throwing
                // when the assert does not halt execution.
                ms_CachedScenes[GuiScene] = data;
            }
        }

        base.OnEnd();
    }

    public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
    }

    public virtual void OnGuiEvent(string _EventName, bool _bEventBegin)
    {
    }

    /// <summary>
    /// PointerDown becomes a press, PointerClick a release, and any other event type goes to
    /// OnUGuiButtonEvent. The identifier is the CUGuiButtonData identifier when present and
    /// non-empty, otherwise the object name: a button named "BtnPlay" whose identifier is "play"
    /// reports "play", and with an empty identifier it reports "BtnPlay".
    /// </summary>
    public virtual void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable)
    {
        if (_EventType == EventTriggerType.PointerDown)
        {
            CUGuiButtonData data = _Selectable.GetComponent<CUGuiButtonData>();
            if (data != null && !string.IsNullOrEmpty(data.m_ButtonIdentifier))
                OnUGuiButtonPressEvent(_Selectable, data.m_ButtonIdentifier);
            else
                OnUGuiButtonPressEvent(_Selectable, _Selectable.name);
        }
        else if (_EventType == EventTriggerType.PointerClick)
        {
            CUGuiButtonData data = _Selectable.GetComponent<CUGuiButtonData>();
            if (data != null && !string.IsNullOrEmpty(data.m_ButtonIdentifier))
                OnUGuiButtonClickEvent(_Selectable, data.m_ButtonIdentifier);
            else
                OnUGuiButtonClickEvent(_Selectable, _Selectable.name);
        }
        else
        {
            CUGuiButtonData data = _Selectable.GetComponent<CUGuiButtonData>();
            if (data != null && !string.IsNullOrEmpty(data.m_ButtonIdentifier))
                OnUGuiButtonEvent(_EventType, _Selectable, data.m_ButtonIdentifier);
            else
                OnUGuiButtonEvent(_EventType, _Selectable, _Selectable.name);
        }
    }

    /// <summary>
    /// Other logics are told about the release before the click is validated, so they hear it even
    /// when the click is then blocked. The sound, OnUGuiButtonReleased and the click delay happen
    /// only when CInputManager.IsValidClick holds; otherwise a warning is logged.
    /// </summary>
    public void OnUGuiButtonClickEvent(Selectable _Button, string _Identifier)
    {
        foreach (CLogicUGui logic in ms_GlobalButtonReleasedRecieverList)
        {
            // The sender is skipped because it handles the release through OnUGuiButtonReleased
            // below.
            if (logic != this)
            {
                logic.OnUGuiGlobalButtonReleased(_Button, _Identifier);
            }
        }

        bool bShouldPlaySoundForButton = true;
        // A Toggle whose isOn is false at this point plays no press sound, but its release is
        // still forwarded.
        if (_Button is Toggle)
        {
            Toggle aToggle = (Toggle)_Button;
            if (!aToggle.isOn)
            {
                bShouldPlaySoundForButton = false;
            }
        }

        if (CInputManager.IsValidClick)
        {
            if (bShouldPlaySoundForButton)
            {
                CUGuiButtonData.PlayConfiguredPressSfx(_Button);
            }

            OnUGuiButtonReleased(_Button, _Identifier);
            CInputManager.EnableClickDelay();
        }
        else
            CDralaviaDebug.LogWarning("BLOCK BUTTONCLICK RELEASED ON: " + _Button.name);
    }

    /// <summary>
    /// Presses pass straight to the hook, with no click check and no sound.
    /// </summary>
    public void OnUGuiButtonPressEvent(Selectable _Button, string _Identifier)
    {
        OnUGuiButtonPressed(_Button, _Identifier);
    }

    public virtual void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _Identifier)
    {
    }

    public virtual void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
    }

    public virtual void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
    }

    public virtual void OnUGuiGlobalButtonReleased(Selectable _Button, string _EventIdentifier)
    {
    }

    /// <summary>
    /// Screens are searched in list order and the first object with a matching name wins. If that
    /// object has no RectTransform the result is null, even when a later screen holds a suitable
    /// match.
    /// </summary>
    public RectTransform FindTransform(string _TransformName)
    {
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                GameObject child = CUnityUtils.FindGameObject(screen.gameObject, _TransformName);
                if (child != null)
                {
                    return child.GetComponent<RectTransform>();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// With _bCheck set, a null result triggers the assert; the result is returned either way.
    /// </summary>
    public RectTransform FindTransform(string _TransformName, bool _bCheck)
    {
        RectTransform res = FindTransform(_TransformName);

        CDralaviaDebug.Assert(!_bCheck || res != null,
            "GameObject '" + _TransformName + "' is missing or is missing a RectTransform component!");

        return res;
    }

    /// <summary>
    /// Follows the same first-match rule as FindTransform, returning the matched object's
    /// UIBehaviour or null.
    /// </summary>
    public UIBehaviour FindElement(string _ElementName)
    {
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                GameObject child = CUnityUtils.FindGameObject(screen.gameObject, _ElementName);
                if (child != null)
                {
                    return child.GetComponent<UIBehaviour>();
                }
            }
        }

        return null;
    }

    public UIBehaviour FindElement(string _ElementName, bool _bCheck)
    {
        UIBehaviour res = FindElement(_ElementName);

        CDralaviaDebug.Assert(!_bCheck || res != null,
            "GameObject '" + _ElementName + "' is missing or is missing a UIBehaviour component!");

        return res;
    }

    /// <summary>
    /// Returns default(T), which is null for a component type, when no screen holds the name.
    /// </summary>
    public T FindElement<T>(string _ElementName) where T : Behaviour
    {
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                GameObject child = CUnityUtils.FindGameObject(screen.gameObject, _ElementName);
                if (child != null)
                {
                    return child.GetComponent<T>();
                }
            }
        }

        return default(T);
    }

    /// <summary>
    /// Find ui element with type T in attached canvases
    /// </summary>
    /// <typeparam name="T">UI element type</typeparam>
    /// <param name="_ElementName">UI element name</param>
    /// <param name="_bCheck">if this parameter is true, it will assert if the element was not found</param>
    /// <returns>Return element or null</returns>
    public T FindElement<T>(string _ElementName, bool _bCheck) where T : UIBehaviour
    {
        // Calls the Behaviour-constrained overload, which accepts T because UIBehaviour derives
        // from Behaviour.
        T res = FindElement<T>(_ElementName);

        CDralaviaDebug.Assert(!_bCheck || res != null,
            "GameObject '" + _ElementName + "' is missing or is missing a component of type " + typeof(T) + "!");

        return res;
    }

    public List<T> FindElements<T>() where T : UIBehaviour
    {
        // Only one canvas supported for now.
        foreach (CUGuiScreen screen in GuiScreens)
        {
            // Returns the result for the first non-null screen only; null comes back when the list
            // holds no screen.
            if (screen != null)
            {
                return CUnityUtils.FindScripts<T>(screen.gameObject, null);
            }
        }

        return null;
    }

    //----------------------------------------------------------------------
    // Properties
    //----------------------------------------------------------------------

    public string GuiScene { get { return Scene; } set { Scene = value; } }

    // Set by the game logics for screens shown on top of others.
    public bool IsPopup { get; set; }

    // Child GUI screens
    public List<CUGuiScreen> GuiScreens
    {
        get { return m_GuiScreens; }
        // Replacing the list does not touch a cache entry already stored in OnEnd, which keeps the
        // previous list.
        set { m_GuiScreens = value; }
    }


    //----------------------------------------------------------------------
    // Private methods
    //----------------------------------------------------------------------

    internal void AddScreen(CUGuiScreen _GuiScreen)
    {
        // The screen records this logic as its parent before the list is pruned.
        GuiScreens.Add(_GuiScreen);
        _GuiScreen.ParentLogic = this;

        // In case a null screen is in the list
        while (GuiScreens.Remove(null))
        {
        }
    }

    /// <summary>
    /// Multiplies each screen's canvas scale factor by its SmallScreenAdjustFactor: 1.0 with a
    /// factor of 0.8 gives 0.8. A second call would compound this to 0.64, which is why OnStart
    /// does not rescale restored screens.
    /// </summary>
    protected virtual void OnSmallScreenDevice()
    {
        CDralaviaDebug.LogWarning("OnSmallScreenDevice");

        for (int i = 0; i < GuiScreens.Count; ++i)
        {
            GuiScreens[i].Canvas.scaleFactor = GuiScreens[i].Canvas.scaleFactor * GuiScreens[i].SmallScreenAdjustFactor;
            if (CGuiManager.Instance != null)
            {
                // The manager is notified after each screen is rescaled, so it is told once per
                // screen.
                CGuiManager.Instance.ResolutionChanged();
            }
        }
    }

    /// <summary>
    /// Pairs a GUI scene name with the screens kept for it between OnEnd and the next OnStart.
    /// </summary>
    public class CCachedSceneData
    {
        public string GuiScene;
        public List<CUGuiScreen> GuiScreens;
    }
}
