using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Diese Komponente steuert die Ausgabe eines Sounds.
/// Sie wird benötigt wenn die individuellen Einstellungen z.B. bei Musik - Überblendung - Verwendung finden.
/// </summary>
[AddComponentMenu("DRALAVIAAudio/CCategorizedAudio")]
[Obfuscation(Exclude = true)]
public class CCategorizedAudio : MonoBehaviour
{

    #region private Attributes

    private AudioSource m_AudioSource;           /// Referenz auf den AudioSource
    private FadeType    m_FadingType;            /// Lautstärken Gradient
    private PlayType    m_PlayType;              /// Abspielart
    private float       m_FadeSpeedPerSecond;    /// Wie schnell ausgeblendet wird
    private float       m_FadeTimeDuration;      /// Wie lange wird ausgeblendet
    private float       m_DelayTimeDuration;     /// Wie lange wird der Song verzögert 
    private bool        m_Ducking;               /// Eigenschaft Audiofile wird bei Hintergrundmusik lauter/leiser gestellt 
    /// <summary>
    /// Negative means not yet captured; OrigVolume reads the AudioSource volume once on first
    /// access and keeps it from then on.
    /// </summary>
    private float       m_OrigVolume = -1;       /// Die Original Lautstärke

    private float m_FadeValue = 1f;  /// Wert des Fadings 
    private bool  m_NotYetPlayed = true;    /// Wurde noch nicht abgespielt 
    private float m_Pitch = 1f; /// Der Pitchwert

    #endregion

    #region public Attributes
   
    public AudioCategory m_AudioCategory;           /// Sound, Music etc.
    public int           m_Prio;                    /// Priorität des Sounds, z.B. Stimme muss mehr Priorität als Musik haben
    public bool          m_KeepGameObject = true;   /// Game Object behalten, sonst zerstören wenn nicht mehr benötigt
    public bool          m_KeepPrefab     = true;   /// Prefab behalten, sonst zerstören wenn nicht mehr benötigt
    
    /// <summary>
    /// Optional: Action mit der der Besitzer dieses CategorizedAudio - Objektes benachrichtigt werden will wenn Audio - Volume auf 0 gefaded ist und nicht mehr abgespielt wird.
    /// </summary>
    
    #region Action with parameter

    private Action<object[]> m_Action;                  // Action mit Parametern
    private object[] m_ActionParams;                    // Actions - Parameter
    private bool m_bWasPlaying = false;                 // Flag merkt sich den Status playing für die Action, damit wir nur bei Status-Wechsel playing ->stop die Action auslösen

    public float InstanceVolume
    {
        get;
        set;
    }

    /// <summary>
    /// Veranlasst den CCategorizedAudio Manager eine Aktion auszulösen wenn das Audio nicht mehr abgespielt wird.
    /// </summary>
    public System.Action<object[]> Action
    {
        set { m_Action = value; }
        get { return m_Action;}
    }

    /// <summary>
    /// Optionale Übergabe von Aktionsparameter für die Action, falls diese Parameter enthält.
    /// </summary>
    public object[] ActionParams
    {
        set { m_ActionParams = value; }
        get { return m_ActionParams; }
    }
    #endregion

    /// <summary>
    /// AudioSource dieses Objektes
    /// benötigt zum Abspielen eine AudioSource
    /// get wird benutzt falls AudioSource nicht gesetzt ist
    /// </summary>
    public AudioSource AudioSource
    {
        set { m_AudioSource = value; }
        get {
            if (m_AudioSource == null)
            {
                m_AudioSource = GetComponent<AudioSource>();                
            }

            return m_AudioSource;
        }
    }

    /// <summary>
    /// Original Lautstärke
    /// </summary>
    public float OrigVolume
    {
        get
        {
            // The first read captures the AudioSource volume, so the volume must be set in the
            // inspector before this is read; later changes to AudioSource.volume are ignored
            // because this class writes the volume itself.
            if (m_OrigVolume<0)
            {
                m_OrigVolume = AudioSource.volume;
            }

            return m_OrigVolume;
        }
    }

    /// <summary>
    /// Lautstärken-Gradient
    /// </summary>
    public FadeType FadingType
    {
        set { m_FadingType = value; }
        get { return m_FadingType; }
    }

    /// <summary>
    /// Abspielart
    /// </summary>
    public PlayType PlayType
    {
        set
        {
            // KeepCurrent is never stored; it leaves the previous play type in place.
            if (value != PlayType.KeepCurrent)
            {
                m_PlayType = value;
            }
        }

        get
        {
            return m_PlayType;
        }
    }

    /// <summary>
    /// Gradient-Geschwindigkeit
    /// </summary>
    public float FadeSpeedPerSecond
    {
        set { m_FadeSpeedPerSecond = value; }
        get { return m_FadeSpeedPerSecond; }
    }

    /// <summary>
    /// Der aktuelle Wert des Fadings
    /// </summary>
    public float FadeValue
    {
        get { return m_FadeValue; }
        set { m_FadeValue = value; }
    }

    /// <summary>
    /// Verzögerte Wiedergabe
    /// </summary>
    public float DelayTimeDuration
    {
        set { m_DelayTimeDuration = value; }
        get { return m_DelayTimeDuration; }
    }

    /// <summary>
    /// noch nicht abgespielt
    /// </summary>
    public bool  NotYetPlayed
    {
        get { return m_NotYetPlayed; }
        set { m_NotYetPlayed = value; }
    }

    /// <summary>
    /// Ducking
    /// </summary>
    public bool Ducking
    {
        set { m_Ducking = value; }
        get { return m_Ducking; }
    }
   
    /// <summary>
    /// Pitch
    /// </summary>
    public float Pitch
    {
        get{return m_Pitch;}
        set{m_Pitch = value;}
    }

    #endregion

    #region public functions

    /// <summary>
    /// Initialisierung
    /// </summary>
    public void Init()
    {
        AudioSource.playOnAwake = false;
        // Resets the per-instance factor to 1 on every Init, so a value set before Init is lost.
        InstanceVolume = 1f;
        UpdateVolume();
        UpdateMute();
        UpdatePitch();
    }

    /// <summary>
    /// Updated die Lautstärke
    /// unter Berücksichtigung der Lautstärkenwerte der jeweiligen Kategorie
    /// </summary>
    public void UpdateVolume()
    {
       if (m_FadeValue>1f)
       {
           m_FadeValue = 1f;
       }
       else
          if (m_FadeValue<0f)
          {
			   m_FadeValue = 0f;
          }		

	   //Setze das Volume von Adiosource-Komponente
       AudioSource.volume = OrigVolume * CAudioManager.Instance.GetCategoryVolume(m_AudioCategory) * m_FadeValue * InstanceVolume;
    }

    /// <summary>
    /// Der Mute-Wert des AudioSources kann außerhalb der CAudioManagers geändert werden,
    /// Der Mute-Wert des AudioSources wird aber konsistent beim FadeOut/FadeIn geändert.
    /// 
    /// Beim Play sollte daher auch der Mute-Wert des AudioSources neu gesetzt werden mittels dieser Funktion.
    /// </summary>
    public void UpdateMute()
    {
           AudioSource.mute = CAudioManager.Instance.GetCategoryMute(m_AudioCategory);
    }

    public void UpdatePitch()
    {
           AudioSource.pitch = Pitch;
    }

   /// <summary>
   /// Ist gerade Fading aktiv
   /// </summary>
   /// <returns>true/false</returns>
    public bool IsFading()
   {
       return (m_FadingType != FadeType.NONE);
   }

   /// <summary>
   /// Ist gerade verzögerte Wiedergabe aktiv
   /// </summary>
   /// <returns>true/false</returns>
    public bool IsDelayed()
   {
       // Ist ein Delay gesetzt
       return (m_DelayTimeDuration > 0);
   }

    /// <summary>
    /// Updated die Audiodaten, also Verarbeitung z.B. von Fadings, Delays etc. pro Frame
    /// </summary>
   public void UpdateAudio(float deltaTime)
   {
       // Wenn verzögert
       if (IsDelayed())
       {
           // The delay counts down in unscaled time, so a paused or slowed timescale does not hold
           // back the start; the deltaTime parameter is not used.
           m_DelayTimeDuration -= CUtils.DeltaTimeUnaffected;
            
           // Falls Zeit abgelaufen Beginn mit Eingabewert
           if (m_DelayTimeDuration<0)
           {
               m_DelayTimeDuration = 0f;
               // default actions
               CAudioManager.Instance.Play(name, m_PlayType, m_Ducking);
           }
       } else if (IsFading())
       {
           // The fade speed carries the direction: positive for fading in, negative for fading
           // out. Example: a speed of -0.5 takes a FadeValue of 1 down to 0 in 2 seconds.
           m_FadeValue += m_FadeSpeedPerSecond * CUtils.DeltaTimeUnaffected;
           m_FadeTimeDuration += CUtils.DeltaTimeUnaffected;

           // UpdateVolume clamps FadeValue to 0..1 before it is applied, so an overshoot in this
           // frame never reaches the AudioSource.
           UpdateVolume();

           if (m_FadingType==FadeType.IN)
           {
               if (m_FadeValue>=1.0f)
               {
                   m_FadeValue = 1f;
                   m_FadingType = FadeType.NONE;
               }
           } 
           else 
              if (m_FadingType==FadeType.OUT)
              {
                  // Only a fade out stops the source; a fade in just ends and leaves playback
                  // running.
                  if (m_FadeValue<=0f)
                  {
                      m_FadeValue = 0f;
                      m_FadingType = FadeType.NONE;
                      AudioSource.Stop();
                  }
              }
       }
	   
       // Runs every frame, so a finished sound is detected and its action fired even when no Stop
       // call comes.
       CheckForDestroy();
   }

   /// <summary>
   /// Spielt die Audiodatei ab
   /// </summary>
    public void Play()
   {
       AudioSource audioSource = AudioSource;

       if (audioSource!=null)
       {
           if (m_PlayType==PlayType.Loop)
           {
               audioSource.loop = true;
           } else
           {
               audioSource.loop = false;
           }

           // Spiele Sound neu ab, falls kein Loop oder falls er nicht bereits läuft
           // Der Loop läuft normalerweise schon 
           // (und muss daher zum erneuten Starten explizit mit Stop gestoppt werden)
           if (m_PlayType == default(PlayType) || !AudioSource.isPlaying)
           {
               UpdateVolume();
               UpdateMute();
               audioSource.Play();
           }

           // Pitch is applied on every call, even when playback is not restarted.
           UpdatePitch();
           // Clearing this flag makes the object eligible for clean-up once it stops.
           m_NotYetPlayed = false;
       }
   }

   /// <summary>
   /// Stoppt den Loop
   /// </summary>
   public void Stop()
   {
       // Stop also counts as played, so an audio that was stopped before it ever started can still
       // be cleaned up.
       m_NotYetPlayed = false;

       AudioSource audioSource = AudioSource;
       
       if (audioSource!=null)
       {
           audioSource.Stop();
       }


       CheckForDestroy();
   }

   /// <summary>
   /// Prüft ob das CategorizedAudio gelöscht werden soll.
   /// </summary>
   private void CheckForDestroy()
   {
        // The action check must come before the destroy check, because destroying the object would
        // prevent the action from firing.
        CheckForAction();

        // Clean-up needs all four conditions at once: played at least once, not playing, not
        // fading and not delayed.
        if ((m_NotYetPlayed == false) && (!IsPlaying()) && (IsFading() == false) && (IsDelayed() == false) && (CAudioManager.Instance != null))
       {
           //CleanUp
           var instancesName = name;
           if (!m_KeepGameObject)
           {
               CAudioManager.Instance.DestroyGameObject(instancesName);
           }
           if (!m_KeepPrefab)
           {
               CAudioManager.Instance.DestroyPrefab(instancesName);
           }
       }
   }

   /// <summary>
   /// Prüft auf AudioSource-Playing
   /// </summary>
   /// <returns>ist er am Abspielen</returns>
   public bool IsPlaying()
   {
       return (AudioSource!=null && AudioSource.isPlaying);
   }

    // Prüft auf die Action und führt diese falls vorhanden und nötig aus
   private void CheckForAction()
   {
       // prüfe ob gerade abgespielt wird
       bool isPlaying = IsPlaying();
       
       // wird nicht mehr abgespielt → aktion starten
       if (m_Action != null && m_bWasPlaying && !isPlaying)
       {
           m_Action.Invoke(m_ActionParams);
           m_Action = null;
           m_ActionParams = null;
       }
       // merke den Playstatus für die Action (brauchen wir bei nächsten Invoke)
       m_bWasPlaying = isPlaying;
   }

    #endregion
}
