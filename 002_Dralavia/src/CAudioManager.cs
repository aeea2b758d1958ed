/*
 * Plays named sounds as CCategorizedAudio instances and tracks per-category volume and mute
 * through one static Instance, which OnAddManager sets. A name resolves first to a live instance,
 * then to a cached prefab that is copied, then to a prefab loaded from Resources under the
 * settings path, and only when all of these fail to a CRandomAudio container. Most play paths end
 * in the private Play, which applies the polyphony limit and can register the sound as a ducking
 * source. OnUpdateManager advances every instance each frame and ramps the shared ducking
 * multiplier that GetCategoryVolume applies.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audio management.
/// 
/// Implementation of singleton pattern.
/// 
/// Features:
/// categories: each audio belongs to a category with volume and mute control (by cat-name and enum)
/// fading
/// delay
/// play once/loop
/// </summary>
public class CAudioManager : CDralaviaManagerBase
{
    private const CDralaviaLogType LOGTYPE=CDralaviaLogType.Comp;

    #region ATTRIBUTES

    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null outside that span.
    /// </summary>
    private static CAudioManager s_Instance = null;

    /** Do warn-logging here when missing sound... */
    private bool  m_bLogWarningsEnabled     = true;

    /** Amount of audio-types (x/F1). */
    private int   m_NumberOfAudioTypes      = 0;

    /** All CategoryVolumes. */
    private float[] m_CategoryVolumes       = null;
    /** All CategoryMutes. */
    private bool[]  m_CategoryMutes         = null;


    /** Pooling audio prefabs [local name]. */
    private Dictionary<string, GameObject> m_AudioPrefabs = new Dictionary<string, GameObject>();
    /** Pooling `CCategorizedAudios` [name]. */
    private Dictionary<string, CCategorizedAudio> m_CategorizedAudios = new Dictionary<string, CCategorizedAudio>();
    /** Pooling `CRandomAudios` [name]. */
    private Dictionary<string, CRandomAudio> m_RandomAudios = new Dictionary<string, CRandomAudio>();

    /** The audio listener */
    private AudioListener m_AudioListener;
    /** The inactive GameObjects containing AudioS ources. */
    private GameObject m_AudioPrefabGameObject;
    /** The container for prefabs (for status bar watching/deleting prefabs). */
    private GameObject m_AudioPrefabsContainer;

    /** Ducking fade-out after start */
    private float     m_DuckingVolume = 0.4f;
    private float     m_DuckingFadeOutTime = 0.2f;
    private float     m_DuckingFadeInTime  = 0.5f;
    /// <summary>
    /// Categories whose volume GetCategoryVolume scales by the ducking multiplier; it holds only
    /// the enum's default value, the member numbered zero.
    /// </summary>
    private AudioCategory[] m_DuckingCategories = new AudioCategory[] { default(AudioCategory) };
    /// <summary>
    /// Sounds started with ducking that have not yet been seen stopped; while the list is non-empty
    /// the multiplier falls toward m_DuckingVolume, and once it empties the multiplier climbs back
    /// to 1.
    /// </summary>
    private List<CCategorizedAudio> m_DuckingPrimaryAudios = null;
    /// <summary>
    /// Time.time when the first ducking source of a run was added; the fade-out ramp is measured
    /// from here.
    /// </summary>
    private float     m_DuckingFadeOutStartTime = float.MinValue;
    /// <summary>
    /// Time.time when the last ducking source ended; float.MinValue makes the elapsed time huge
    /// before any ducking, so with the multiplier at 1 no fade-in ramp runs.
    /// </summary>
    private float     m_DuckingFadeInStartTime = float.MinValue;
    /// <summary>
    /// Current factor in [m_DuckingVolume, 1] applied to ducked categories.
    /// </summary>
    private float     m_DuckingCurrentMultiplier = 1.0f;

    /// <summary>
    /// Taken from the AudioPrefab resource in OnAddManager; it supplies the load paths and the
    /// polyphony limit.
    /// </summary>
    private CAudioManagerSettings m_Settings = null;

    #endregion

    #region PROPERTIES

    public bool LogWarningsEnabled
    {
        get { return m_bLogWarningsEnabled; }
        set { m_bLogWarningsEnabled = value; }
    }

    public static CAudioManager Instance
    {
        get { return s_Instance; }
    }

    #endregion

    #region OVERRIDES

    protected override void OnAddManager()
    {
        s_Instance = this;

        // The arrays are sized to the number of AudioCategory names, so enum values are used
        // directly as indexes; every category starts at volume 1 and unmuted.
        m_NumberOfAudioTypes = Enum.GetNames(typeof(AudioCategory)).Length;
        m_CategoryVolumes = new float[m_NumberOfAudioTypes];
        m_CategoryMutes = new bool[m_NumberOfAudioTypes];
        for (int iAudioTypeCounter = 0; iAudioTypeCounter < m_NumberOfAudioTypes; iAudioTypeCounter++)
        {
            m_CategoryVolumes[iAudioTypeCounter] = 1.0f;
            m_CategoryMutes[iAudioTypeCounter] = false;
        }

        // A listener is remembered only if a GameObject with this exact name exists at this
        // moment; otherwise Activate and Deactivate do nothing.
        GameObject l_AudioListener = GameObject.Find("AudioListenerGameObject");
        if (l_AudioListener != null)
        {
            m_AudioListener = l_AudioListener.GetComponent<AudioListener>();
        }

        // The settings prefab is tried under three Resources paths in this order, and the first
        // one found wins.
        GameObject l_SettingsGameObject = (GameObject)Resources.Load("Sounds/AudioPrefab");
        if (l_SettingsGameObject == null)
        {
          l_SettingsGameObject = (GameObject)Resources.Load("Audio/AudioPrefab");
        }
        if (l_SettingsGameObject == null)
        {
          l_SettingsGameObject = (GameObject)Resources.Load("AudioPrefab");
        }
        m_Settings = l_SettingsGameObject.GetComponent<CAudioManagerSettings>();

        // Runtime instances are parented to this object, which carries CDontDestroyOnLoad.
        m_AudioPrefabsContainer = new GameObject("AudioPrefabsContainer");
        m_AudioPrefabsContainer.AddComponent<CDontDestroyOnLoad>();

        // this is just for preview in UnityEditor!
        m_AudioPrefabsContainer.AddComponent<AudioListener>();

        // Must exist before any Play call with ducking, because that call adds to it.
        m_DuckingPrimaryAudios = new List<CCategorizedAudio>();
    }

    /// <summary>
    /// Writes the category count, then one volume and one mute flag per category, which is the
    /// layout DeSerialize reads back.
    /// </summary>
    public void Serialize( MemoryStream _ms )
    {
      CUtils.WriteToStream( _ms, m_NumberOfAudioTypes );
      for (int iAudioTypeCounter = 0; iAudioTypeCounter < m_NumberOfAudioTypes; iAudioTypeCounter++)
      {
        CUtils.WriteToStream( _ms, m_CategoryVolumes[iAudioTypeCounter] );
        CUtils.WriteToStream( _ms, m_CategoryMutes[iAudioTypeCounter] );
      }
 
    }

    public void DeSerialize( MemoryStream _ms )
    {
      int l_nCount = CUtils.ReadFromStreamInt( _ms );
      for( int iAudioTypeCounter = 0; iAudioTypeCounter < l_nCount; iAudioTypeCounter++ )
      {
        // Goes through the setters rather than the arrays, so volumes are clamped and live
        // instances of each category refresh their volume and mute; index i is cast to
        // AudioCategory to match Serialize's order.
        SetCategoryVolume( (AudioCategory)iAudioTypeCounter, CUtils.ReadFromStreamFloat( _ms ) );
        SetCategoryMute( (AudioCategory)iAudioTypeCounter, CUtils.ReadFromStreamBool( _ms ) );
      }
    }

    protected override void OnRemoveManager()
    {
        s_Instance = null;
        // Asks Unity to release assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }

    #endregion

    #region Global functionality

    /// <summary>
    /// Deactivates the GlobalAudioListener of the previous created scene.
    /// In a new scene with a new/different active AudioListener, the GlobalAudioListener must deactivated.
    /// </summary>
    public void DeactivateGlobalAudioListener()
    {
        if (m_AudioListener != null)
        {
            m_AudioListener.enabled = false;
        }
    }
    public void ActivateGlobalAudioListener()
    {
        if (m_AudioListener != null)
        {
            m_AudioListener.enabled = true;
        }
    }

    public List<CCategorizedAudio> GetByMatchingNameRegularExpression(string regularExpression)
    {
        List<CCategorizedAudio> cas = new List<CCategorizedAudio>();

        return cas;
    }
 
    
    #endregion
  
    #region Common

    public CCategorizedAudio PlayAndFadeIn(string _Name, PlayType _PlayType = PlayType.Once, float _FadeDuration = 0f)
    {
        CCategorizedAudio l_CategorizedAudio = null;
        GameObject l_GameObject = GetGameObject(_Name);
        if (l_GameObject != null)
        {
            l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            // Ducking is never requested here; the instance then starts at FadeValue 0 and Fade
            // ramps it to 1 over _FadeDuration.
            Play(l_CategorizedAudio, _PlayType, false);
        }
        else
        {
            CRandomAudio l_RandomAudio = GetRandomAudio(_Name);
            if (l_RandomAudio != null)
            {
                l_CategorizedAudio = l_RandomAudio.Play(-1, _PlayType, 0.0f, false);
            }
        }
        if (l_CategorizedAudio != null)
        {
            l_CategorizedAudio.FadeValue = 0f;
            Fade(l_CategorizedAudio, _FadeDuration, FadeType.IN);
            return l_CategorizedAudio;
        }

        CDralaviaDebug.LogWarning("PlayAndFadeIn(...) no such sound: " + _Name, LOGTYPE );
        return null;
    }

    /// <summary>
    /// Load audio by name.
    /// Use, when an audioprefab  for preloading audio(s) has been created.
    /// 
    /// </summary>
    public CCategorizedAudio LoadAudio(string _Name)
    {
        CCategorizedAudio l_CategorizedAudio = null;
        // Resolving the name creates and registers the instance without playing it, so a later
        // Play finds it ready.
        GameObject l_GameObject = GetGameObject(_Name);
        if (l_GameObject != null)
        {
            l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            return l_CategorizedAudio;
        }

        CRandomAudio l_RandomAudio = GetRandomAudio(_Name);
        if (l_RandomAudio != null)
        {
            return l_CategorizedAudio;
        }

        CDralaviaDebug.LogWarning("LoadAudio(...) no such sound: " + _Name, LOGTYPE);
        return null;
    }

    public bool IsPlaying(string _Name)
    {
        // Looks only at live instances, so a name that was never loaded reports false and nothing
        // is loaded.
        GameObject l_GameObject = SearchExistingGameObjects(_Name);
        if (l_GameObject != null)
        {
            CCategorizedAudio l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            if (l_CategorizedAudio != null)
            {
                if (l_CategorizedAudio.IsPlaying())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public CCategorizedAudio TryPlay(string _Name)
    {
        return TryPlay(_Name, PlayType.Once);
    }
    public CCategorizedAudio TryPlay(string _Name, PlayType _PlayType)
    {
        // A playing instance is returned untouched, so the sound is not restarted; otherwise the
        // call falls through to a normal Play, which loads the sound when needed.
        GameObject l_GameObject = SearchExistingGameObjects(_Name);
        if (l_GameObject != null)
        {
            CCategorizedAudio l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            if (l_CategorizedAudio != null)
            {
                if (l_CategorizedAudio.IsPlaying())
                {
                    return l_CategorizedAudio;
                }
            }
            return Play(_Name, _PlayType);
        }
        return Play(_Name, _PlayType);
    }

    public CCategorizedAudio PlayWithAction(string _Name, Action<object[]> _Action, object[] _Params)
    {
        // The callback and its parameters are stored on the instance and it plays once; this path
        // calls the instance's Play directly, so neither the polyphony limit nor ducking applies.
        CCategorizedAudio l_CategorizedAudio = GetCategorizedAudio( _Name );
        if (l_CategorizedAudio != null)
        {
            l_CategorizedAudio.Action = _Action;
            l_CategorizedAudio.ActionParams = _Params;
            l_CategorizedAudio.PlayType = PlayType.Once;
            l_CategorizedAudio.Play();
            return l_CategorizedAudio;
        }

        CDralaviaDebug.LogWarning("PlayWithAction(): No such sound-prefab: " + _Name, LOGTYPE);
        return null;
    }

    /// <summary>
    /// Each overload fills in defaults (once, no delay, no ducking, pitch 1) and ends in the
    /// five-argument version.
    /// </summary>
    public CCategorizedAudio Play(string _Name)
    {
        return Play(_Name, PlayType.Once, false);
    }

    public CCategorizedAudio Play(string _Name, PlayType _PlayType)
    {
        return Play(_Name, _PlayType, false);
    }

    public CCategorizedAudio Play(string _Name, PlayType _PlayType, bool _Ducking)
    {
        return Play(_Name, _PlayType, 0f, _Ducking);
    }

    public CCategorizedAudio Play(string _Name, PlayType _PlayType, float _DelayInSeconds)
    {
        return Play(_Name, _PlayType, _DelayInSeconds, false);
    }

    public CCategorizedAudio Play(string _Name, PlayType _PlayType, float _DelayInSeconds, bool _Ducking)
    {
        return Play(_Name, _PlayType, _DelayInSeconds, _Ducking, 1.0f);
    }

    public CCategorizedAudio Play(string _Name, PlayType _PlayType, float _DelayInSeconds, bool _Ducking, float _Pitch)
    {
        GameObject l_GameObject = GetGameObject(_Name);

        if (l_GameObject != null)
        {
            CCategorizedAudio l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            if (l_CategorizedAudio != null)
            {
                // Pitch is set on every resolved instance, even when playback is deferred.
                l_CategorizedAudio.Pitch = _Pitch;

                // delayed play
                if (_DelayInSeconds > 0.0f)
                {
                    // With a positive delay nothing is started here: the instance receives the
                    // delay, play type and ducking flag and is returned, so this call applies
                    // neither the polyphony check nor ducking registration.
                    l_CategorizedAudio.DelayTimeDuration = _DelayInSeconds;
                    l_CategorizedAudio.PlayType = _PlayType;
                    l_CategorizedAudio.Ducking = _Ducking;
                    return l_CategorizedAudio;
                }
                // normal play
                return Play(l_CategorizedAudio, _PlayType, _Ducking);
            }
        }
        else
        {
            // Random containers are consulted only when no GameObject resolves; the delay is not
            // forwarded, and 0 is passed instead.
            CRandomAudio l_RandomAudio = GetRandomAudio(_Name);
            if (l_RandomAudio != null)
            {
                return l_RandomAudio.Play(-1, _PlayType, 0.0f, _Ducking);
            }
        }

        // Also reached when a GameObject resolves but has no CCategorizedAudio component.
        if (m_bLogWarningsEnabled)
            CDralaviaDebug.LogWarning("No such sound-prefab: " + _Name, LOGTYPE);
        return null;
    }

    private CCategorizedAudio Play( CCategorizedAudio ca, PlayType _PlayType, bool _Ducking )
    {
        // If CheckPolyphonyPrio refuses, the instance is returned without playing, so the return
        // value does not show whether the sound started.
        if (!CheckPolyphonyPrio(ca))
        {
            return ca;
        }
        ca.PlayType = _PlayType;
        ca.Play();

        if (_Ducking)
        {
            // Only the first ducking source stamps the fade-out start; later ones join the list
            // without restarting the ramp, and a sound played with ducking twice is added twice.
            m_DuckingPrimaryAudios.Add(ca);
            if (m_DuckingPrimaryAudios.Count == 1)
            {
                m_DuckingFadeOutStartTime = Time.time;
            }
        }

        return ca;
    }
    private GameObject SearchExistingGameObjects(string _Name)
    {
        CCategorizedAudio l_CategorizedAudio = null;
        // Returns the live instance for a name without creating anything.
        m_CategorizedAudios.TryGetValue(_Name, out l_CategorizedAudio);
        if (l_CategorizedAudio != null)
        {
            return l_CategorizedAudio.gameObject;
        }
        return null;
    }
    private GameObject SearchExistingPrefabs(string _Name)
    {
        GameObject l_PrefabGameObject;
        if (m_AudioPrefabs.TryGetValue(_Name, out l_PrefabGameObject))
        {
            // A prefab is cached but no instance is registered, as after DestroyGameObject, so a
            // fresh copy is made and registered under the same name.
            GameObject l_GameObject = GameObject.Instantiate(l_PrefabGameObject);
            l_GameObject.name = _Name;
            l_GameObject.transform.parent = m_AudioPrefabsContainer.transform;
            l_GameObject.GetComponent<CCategorizedAudio>().Init();
            m_CategorizedAudios.Add(_Name, l_GameObject.GetComponent<CCategorizedAudio>());
            return l_GameObject;
        }
        return null;
    }
    private GameObject LoadAudioPrefabAndCreateGameObject(string _Name)
    {
        // find prefab audio by name
        GameObject l_PrefabGameObject = Resources.Load(m_Settings.RuntimePrefabPath + _Name) as GameObject;
        if (l_PrefabGameObject != null)
        {
            GameObject l_GameObject = GameObject.Instantiate(l_PrefabGameObject);
            CCategorizedAudio l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            if (l_CategorizedAudio != null)
            {
                // This renames the loaded asset itself, not the instance.
                l_PrefabGameObject.name = _Name;
                m_AudioPrefabs.Add(_Name, l_PrefabGameObject);
                l_GameObject.transform.parent = m_AudioPrefabsContainer.transform;
                l_CategorizedAudio.Init();
                l_GameObject.name = _Name;
                m_CategorizedAudios.Add(_Name, l_CategorizedAudio);
                return l_GameObject;
            }
        }

        return null;
    }

    private bool CheckPolyphonyPrio(CCategorizedAudio ca)
    {
        // Allows the sound when the limit is off or when at most PolyphonyLimit instances are
        // playing. Otherwise it stops the playing instance whose m_Prio is largest and strictly
        // larger than the new sound's, so a larger m_Prio loses. Example: limit 3, four sounds
        // playing with m_Prio 1, 2, 5, 5, and a new sound with m_Prio 2: the first 5 met in
        // dictionary order is stopped and true is returned, while a new sound with m_Prio 5 finds
        // no larger value and is refused.
        if (!m_Settings.UsePolyphonyLimit) return true;

        int playingSoundsCount = 0;
        foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
        {
            if (audio.IsPlaying())
                playingSoundsCount++;
        }

        if (playingSoundsCount <= m_Settings.PolyphonyLimit)
            return true;

        CCategorizedAudio stopAudio = null;

        foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
        {
            if (audio.IsPlaying() && audio.m_Prio > ca.m_Prio && (stopAudio == null || audio.m_Prio > stopAudio.m_Prio))
            {
                stopAudio = audio;
            }
        }
        if (stopAudio == null) return false;

        CDralaviaDebug.Log("CheckPolyphonyPrio: " + stopAudio.name + " stopped!");
        stopAudio.Stop();

        return true;
    }

    private CRandomAudio GetRandomAudio(string _Name)
    {
        CRandomAudio l_RandomAudio = null;
        // Returns the cached container for the name, else one loaded from the random container
        // path, or null when neither exists.
        if (!m_RandomAudios.TryGetValue(_Name, out l_RandomAudio))
        {
            l_RandomAudio = LoadRandomAudioPrefab(_Name);
        }
        return l_RandomAudio;
    }

    private CRandomAudio LoadRandomAudioPrefab(string _Name)
    {
        GameObject l_GameObject = (GameObject)(Resources.Load(m_Settings.RuntimeRandomContainerPath + _Name));
        if (l_GameObject != null)
        {
            // The loaded asset's component is cached directly, not an instantiated copy.
            CRandomAudio l_RandomAudio = l_GameObject.GetComponent<CRandomAudio>();
            l_RandomAudio.name = _Name;
            m_RandomAudios.Add(_Name, l_RandomAudio);
            return l_RandomAudio;
        }
        return null;
    }

    private GameObject GetGameObject(string _Name)
    {
        // Lookup order is live instance, then copy of a cached prefab, then Resources load; each
        // step registers its result by name, so later calls stop at the first step.
        GameObject l_GameObject = SearchExistingGameObjects(_Name);
        if (l_GameObject == null)
        {
            l_GameObject = SearchExistingPrefabs(_Name);
            if (l_GameObject == null)
            {
                l_GameObject = LoadAudioPrefabAndCreateGameObject(_Name);
            }
        }
        return l_GameObject;
    }

    public void StopAndCancelCallback(string _Name)
    {
        Stop(_Name, true, true);
    }

    public void Stop(string _Name)
    {
        Stop(_Name, true, false);
    }
    public void Stop(string _Name, bool _DoWarn, bool _bCancelCallback)
    {

        // Resolving the name may load and create an instance just to stop it; with
        // _bCancelCallback the stored Action and parameters are cleared before Stop runs.
        CCategorizedAudio l_CategorizedAudio = GetCategorizedAudio(_Name);
        if( l_CategorizedAudio != null )
        {
            if( _bCancelCallback )
            {
                l_CategorizedAudio.Action = null;
                l_CategorizedAudio.ActionParams = null;
            }
            l_CategorizedAudio.Stop();
        }
        else if (_DoWarn)
            CDralaviaDebug.LogWarning("CAudioManager.Stop(...): Did not find sound with name: " + _Name, LOGTYPE);
    }

    public void StopVariant(string _Name)
    {
        // Case-sensitive substring match on registered names: "Step" stops both "Step01" and
        // "FootStep".
        foreach (KeyValuePair<string, CCategorizedAudio> entry in m_CategorizedAudios)
        {
            if (entry.Key.Contains(_Name))
            {
                if (entry.Value != null)
                {
                    entry.Value.Stop();
                }
            }
        }
    }

    public void StopAll()
    {
        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            // Calls AudioSource.Stop directly instead of the instance's own Stop.
            l_CategorizedAudio.AudioSource.Stop();
        }
    }

    public void StopAndClearCategory(AudioCategory audioCategory)
    {
        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            if (l_CategorizedAudio.m_AudioCategory == audioCategory)
            {
                // The keep flags and NotYetPlayed are cleared before Stop, so Stop already sees
                // them reset.
                l_CategorizedAudio.m_KeepGameObject = false;
                l_CategorizedAudio.m_KeepPrefab = false;
                l_CategorizedAudio.NotYetPlayed = false;
                l_CategorizedAudio.Stop();
            }
        }
    }

    public void StopAndClearAll()
    {
        // Applies the same clearing as StopAndClearCategory to every registered instance.
        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            l_CategorizedAudio.m_KeepGameObject = false;
            l_CategorizedAudio.m_KeepPrefab = false;
            l_CategorizedAudio.NotYetPlayed = false;
            l_CategorizedAudio.Stop();
        }
    }

    #endregion

    #region Volumes & Mute

    public float GetCategoryVolume(AudioCategory audioCategory)
    {
        // The stored volume is multiplied by the ducking multiplier only when the category is
        // listed in m_DuckingCategories; for example, a stored 0.8 with multiplier 0.4 gives 0.32,
        // while other categories get 0.8.
        float l_fDuckingMultiplier = 1f;
        foreach (AudioCategory l_DuckingCategory in m_DuckingCategories)
        {
          if (l_DuckingCategory == audioCategory)
              l_fDuckingMultiplier = m_DuckingCurrentMultiplier;
        }

        return m_CategoryVolumes[(int)audioCategory] * l_fDuckingMultiplier;
    }

    /// <summary>
    /// [0,1]
    /// </summary>
    public void SetCategoryVolume(AudioCategory audioCategory, float categoryVolume)
    {
        // Clamps to [0, 1] and snaps values below 0.01 (negatives included) to 0, so 0.005 becomes
        // 0 and 1.3 becomes 1; each live instance of the category then recomputes its volume.
        if (categoryVolume < 0.01f)
        {
            categoryVolume = 0f;
        }
        else if (categoryVolume > 1.0f)
        {
            categoryVolume = 1.0f;
        }
        m_CategoryVolumes[(int)audioCategory] = categoryVolume;
        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            if (l_CategorizedAudio.m_AudioCategory == audioCategory)
            {
                l_CategorizedAudio.UpdateVolume();
            }
        }
    }

    public bool GetCategoryMute(AudioCategory audioCategory)
    {
        return m_CategoryMutes[(int)audioCategory];
    }

    public void SetCategoryMute(AudioCategory _AudioCategory, bool _Mute)
    {
        // Stores the flag, then each live instance of that category refreshes through UpdateMute.
        m_CategoryMutes[(int)_AudioCategory] = _Mute;
        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            if (l_CategorizedAudio.m_AudioCategory == _AudioCategory)
            {
                l_CategorizedAudio.UpdateMute();
            }
        }
    }

    public void ToggleCategoryMute(AudioCategory audioCategory)
    {
        SetCategoryMute(audioCategory, !m_CategoryMutes[(int)audioCategory]);
    }

    public void SetMuteAllCategories(bool _Mute)
    {
        // Sets every category flag, then refreshes every live instance once, whatever its
        // category.
        for (int l_Counter = 0; l_Counter < m_CategoryMutes.Length; l_Counter++)
        {
            m_CategoryMutes[l_Counter] = _Mute;
        }

        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            l_CategorizedAudio.UpdateMute();
        }
    }

    #endregion

    #region Fading

    public void FadeOutAndDestroyGameObject(string _Name, float _FadeDuration)
    {
        CCategorizedAudio l_CategorizedAudio = GetCategorizedAudio(_Name);
        if (l_CategorizedAudio != null)
        {
            // Fade does nothing if the sound is not playing, but m_KeepGameObject is cleared
            // either way; what happens when the fade ends is up to the instance.
            Fade(l_CategorizedAudio, _FadeDuration, FadeType.OUT);
            if (l_CategorizedAudio != null)
            {
                l_CategorizedAudio.m_KeepGameObject = false;
            }
        }
    }
    public void FadeOutAndDestroyGameObjectAndPrefab(string _Name, float _FadeDuration)
    {
        CCategorizedAudio l_CategorizedAudio = GetCategorizedAudio(_Name);
        if (l_CategorizedAudio != null)
        {
            // Like FadeOutAndDestroyGameObject, but also clears m_KeepPrefab.
            Fade(l_CategorizedAudio, _FadeDuration, FadeType.OUT);
            if (l_CategorizedAudio != null)
            {
                l_CategorizedAudio.m_KeepGameObject = false;
                l_CategorizedAudio.m_KeepPrefab = false;
            }
        }
    }

    private CCategorizedAudio GetCategorizedAudio(string _Name)
    {
        // Resolves through GetGameObject, so a name that was never loaded is loaded and
        // instantiated as a side effect.
        GameObject l_GameObject = GetGameObject( _Name );
        if (l_GameObject != null)
        {
            return l_GameObject.GetComponent<CCategorizedAudio>();
        }
        return null;
    }

    public void Fade(CCategorizedAudio _CategorizedAudio, float _FadeDuration, FadeType _FadeType)
    {
        if (_CategorizedAudio == null) return;
        // A source that is not playing is ignored. Fading in over 2 seconds sets FadeValue 0 and
        // speed 0.5, and fading out over 0.25 seconds sets 1 and -4; a zero duration jumps
        // straight to the end value with speed 0.
        if (_CategorizedAudio.AudioSource.isPlaying == false) return;
        _CategorizedAudio.FadingType = _FadeType;

        if (_FadeType == FadeType.IN)
        {
            _CategorizedAudio.FadeValue = 0f;
            if (_FadeDuration == 0f)
            {
                _CategorizedAudio.FadeValue = 1.0f;
                _CategorizedAudio.FadeSpeedPerSecond = 0.0f;
            }
            else
            {
                _CategorizedAudio.FadeSpeedPerSecond = 1.0f / _FadeDuration;
            }
        }
        else if (_FadeType == FadeType.OUT)
        {
            _CategorizedAudio.FadeValue = 1f;
            if (_FadeDuration == 0f)
            {
                _CategorizedAudio.FadeValue = 0.0f;
                _CategorizedAudio.FadeSpeedPerSecond = 0.0f;
            }
            else
            {
                _CategorizedAudio.FadeSpeedPerSecond = -1.0f / _FadeDuration;
            }
        }
    }

    public void Fade(string _Name, float _FadeDuration, FadeType _FadeType)
    {
        // Name-based form that warns when the name resolves to nothing or to an object without
        // CCategorizedAudio.
        GameObject l_GameObject = GetGameObject(_Name);
        if (l_GameObject != null)
        {
            CCategorizedAudio l_CategorizedAudio = l_GameObject.GetComponent<CCategorizedAudio>();
            if (l_CategorizedAudio != null)
            {
                Fade(l_CategorizedAudio, _FadeDuration, _FadeType);
                return;
            }
        }
        CDralaviaDebug.LogWarning("Fade(...) no such sound: " + _Name, LOGTYPE);
    }

    #endregion

    #region Destroy

    public void DestroyGameObject(string _Name)
    {
        CCategorizedAudio l_CategorizedAudio = null;
        if (m_CategorizedAudios.TryGetValue(_Name, out l_CategorizedAudio))
        {
            // Unity's Destroy takes effect at the end of the frame, but the entry is removed now,
            // so a later request under this name instantiates a fresh copy from the cached prefab.
            UnityEngine.Object.Destroy(l_CategorizedAudio.gameObject);
            m_CategorizedAudios.Remove(_Name);
        }
        else
        {
            CDralaviaDebug.LogWarning("CAudioManager.DestroyGameObject(...) no gameobject with given name: "
                               + _Name, LOGTYPE);
        }
    }

    public void DestroyPrefab(string _Name)
    {
        GameObject l_GOToDestroy = null;
        if (m_AudioPrefabs.TryGetValue(_Name, out l_GOToDestroy))
        {
            // Drops only the cached asset reference, so once no instance is registered the next
            // load goes back to Resources.
            m_AudioPrefabs.Remove(_Name);
        }
        else
        {
            CDralaviaDebug.LogWarning("CAudioManager.DestroyPrefab(...) no prefab-gameobject with given name: "
                              + _Name, LOGTYPE);
        }
    }

    #endregion

    #region Update

    /// <summary>
    /// Reused snapshot buffer, regrown to count plus 16 when too small, so the per-frame update
    /// walks an array instead of the live dictionary without allocating each frame.
    /// </summary>
    CCategorizedAudio[] m_TempCopy = new CCategorizedAudio[64];

    protected override void OnUpdateManager( float aTimeElapsed )
    {
        base.OnUpdateManager( aTimeElapsed );

        if (m_TempCopy.Length < m_CategorizedAudios.Count)
        {
            m_TempCopy = new CCategorizedAudio[m_CategorizedAudios.Count + 16];
        }
        int l_nSize = 0;
        foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
        {
            m_TempCopy[l_nSize] = l_CategorizedAudio;
            l_nSize++;
        }

        for (int i = 0, count = m_CategorizedAudios.Count; i < count; i++)
        {
            // Only the first Count slots are visited, so entries left in the buffer from earlier,
            // larger frames are not touched.
            m_TempCopy[i].UpdateAudio(aTimeElapsed);
        }
        List<CCategorizedAudio> l_tobeRemovedCategorizedAudios = null;
        // Finished or destroyed ducking sources are collected first and removed afterwards,
        // because the list cannot change while it is being enumerated.
        foreach (CCategorizedAudio l_CategorizedAudio in m_DuckingPrimaryAudios)
        {
            if (l_CategorizedAudio.AudioSource == null || l_CategorizedAudio.AudioSource.isPlaying == false)
            {
                if (l_tobeRemovedCategorizedAudios == null) l_tobeRemovedCategorizedAudios = new List<CCategorizedAudio>(16);
                l_tobeRemovedCategorizedAudios.Add(l_CategorizedAudio);
                if (l_CategorizedAudio.AudioSource == null)
                {
                    CDralaviaDebug.LogWarning("Update Ducking: AudioSource null", LOGTYPE);
                }
            }
        }
        if (l_tobeRemovedCategorizedAudios != null)
        {
            foreach (CCategorizedAudio l_CategorizedAudio in l_tobeRemovedCategorizedAudios)
            {
                m_DuckingPrimaryAudios.Remove(l_CategorizedAudio);
            }
            // The fade-in clock starts only on the frame the last ducking source ends.
            if (l_tobeRemovedCategorizedAudios.Count > 0 && m_DuckingPrimaryAudios.Count == 0)
            {
                m_DuckingFadeInStartTime = Time.time;
            }
        }
        if (m_DuckingPrimaryAudios.Count == 0)
        {
            float l_fDuckingFadeInTimeFromFinishingPrimaryAudio = Time.time - m_DuckingFadeInStartTime;
            if (l_fDuckingFadeInTimeFromFinishingPrimaryAudio <= m_DuckingFadeInTime || m_DuckingCurrentMultiplier != 1.0f)
            {
                // The multiplier is min(1, m_DuckingVolume + (1 - m_DuckingVolume) /
                // m_DuckingFadeInTime * elapsed); with defaults 0.4 and 0.5 s, 0.25 s gives 0.4 +
                // 1.2 * 0.25 = 0.7 and 0.5 s reaches 1. The block runs until the multiplier is
                // back at 1, refreshing every instance's volume each frame.
                m_DuckingCurrentMultiplier = Mathf.Min( 1.0f, m_DuckingVolume + (1.0f - m_DuckingVolume) / m_DuckingFadeInTime * l_fDuckingFadeInTimeFromFinishingPrimaryAudio );
                foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
                {
                    l_CategorizedAudio.UpdateVolume();
                }
            }
        }
        else
        {
            float l_fDuckingFadeOutTimeFromStartingFirstPrimaryAudio = Time.time - m_DuckingFadeOutStartTime;
            if (l_fDuckingFadeOutTimeFromStartingFirstPrimaryAudio <= m_DuckingFadeOutTime || m_DuckingCurrentMultiplier != m_DuckingVolume)
            {
                // The multiplier is max(m_DuckingVolume, 1 - (1 - m_DuckingVolume) /
                // m_DuckingFadeOutTime * elapsed); with defaults 0.4 and 0.2 s, 0.1 s gives 1 - 3
                // * 0.1 = 0.7 and 0.2 s reaches the floor of 0.4.
                m_DuckingCurrentMultiplier = Mathf.Max( m_DuckingVolume, 1.0f - (1.0f - m_DuckingVolume) / m_DuckingFadeOutTime * l_fDuckingFadeOutTimeFromStartingFirstPrimaryAudio );
                foreach (CCategorizedAudio l_CategorizedAudio in m_CategorizedAudios.Values)
                {
                    l_CategorizedAudio.UpdateVolume();
                }
            }
        }
    }

    #endregion
}
