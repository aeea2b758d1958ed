using UnityEngine;

/// <summary>
///	Globale Datenhaltung der Spielkonstanten 
/// </summary>
public class CGameGlobals
{

#region Aktuelle Konstanten der gerade releasten Version

    public const bool DevVersion = true;

    // Infos zu Defines
    public const string CoreDefinition = "DRALAVIACore";
    public const string CannonCrackerDefinition = "IASCC";

    // Screen (Screenbegrenzungen nach dem Design)
    public const float yTotalMax =  5f;
    public const float yTotalMin = -3f;
    
    /// <summary>
    /// Touches within this many pixels above the bottom edge are ignored, because that area is
    /// often taken up by the Android navigation bar.
    /// </summary>
    public const float yTouchBorder = 100f;   // Begrenzungswert damit kein Touch im unteren Pixelbereich des Bildschirms stattfindet, welche meist von Touch-Navigationsleisten auf Android-Geräten verwendet wird, auf dem Spielfeld außerhalb des Feldes zu zaubern

    // Auflösungs - Überschreitungswerte für die Liste im Options-Fenster und dafür ob überhaupt Werte vorhanden sind
    // Warning List < ResolutionLow - List  < ResolutionMiddle < Resolution High
    public const uint ResolutionLowScreenX    = 480;
    public const uint ResolutionLowScreenY    = 320;
    public const uint ResolutionMiddleScreenX = 1400;
    public const uint ResolutionMiddleScreenY = 1100;

    // QualityLevels
    public const string QualityLevelMobileGood   = "MobileGood";  
    public const string QualityLevelMobileSimple = "MobileSimple";
    public const string QualityLevelMobileFast   = "MobileFast"; 

 
    // Die Pixelwerte der Arena
    public const float PixelXArena = 1928.5f;
    public const float PixelYArena = 1444f;

    // Der ScreenAspectRatio erlaubte Bereich
    public const float screenAspectRatioNormal = 1.3333334f; // Format 4:3

    // Kameraeinstellungen
    public const float cameraZoomDeltaTimeMultiplicator = 500f;
    public const float OrthoSizeBorder = 1f;
    public const float cameraMaxZoom = 1f;
    public const float cameraSmoothZoomMultiplicator = 250f;
    public const float cameraSmoothZoomPositionMultiplicator = 400f;
    public const float cameraSmoothPositionMultiplicator = 300f;

    public const float parallaxLayerSpeedRelationFg = 1.1f;
    public const float parallaxLayerSpeedRelationBg = 0.1f;

    /// <summary>
    /// The GUI foreground layers are negative and the background layers positive; a smaller depth
    /// is drawn nearer, and every GUI layer lies outside the scene range of -5..5.
    /// </summary>
    public const int DepthGUIForegroundLayer1 = -10;
    public const int DepthGUIForegroundLayer2 = -9;
    public const int DepthGUIBackgroundLayer1 = 9;
    public const int DepthGUIBackgroundLayer2 = 10;

    /// <summary>
    /// The scene foreground layers -5..-3 and background layers 3..5 keep 0 free between them.
    /// </summary>
    public const int DepthForegroundLayer1 = -5;
    public const int DepthForegroundLayer2 = -4;
    public const int DepthForegroundLayer3 = -3;
    public const int DepthBackgroundLayer1 = 3;
    public const int DepthBackgroundLayer2 = 4;
    public const int DepthBackgroundLayer3 = 5;

    public const float FpsTimerDefaultValue = 5f;
    public const int   FpsMinValue = 15;
    public const int   FpsRefValue = 30;
    public const int   FpsMaxValue = 60;

    /// <summary>
    /// Quality thresholds lie in 0..1; an effect presumably shows only when the current quality is
    /// at least its minimum, so low-priority effects, with a minimum of 0, always show.
    /// </summary>
    public const float EffectQualityMinValueLowPrioEffects    = 0f;
    public const float EffectQualityMinValueNormalPrioEffects = 0.33f;
    public const float EffectQualityMinValueHighPrioEffects   = 0.5f;
    public const float EffectQualityMaxValue                  = 1f;

    // Inputs
    public const string InputDefinitionFire = "Fire1";
    public const string InputMouseScrollWheel = "Mouse ScrollWheel";

    public const string InputButtonClick = "Fire1";

    public const KeyCode KEY_BACK = KeyCode.Escape;     /// Schnelle Zurücknavigation im Options - Menu zum Main - Menu

    // Faktoren ums im gleichen Zahlenbereich wie bei den Mobilen zu sein.
    public const float InputZoomCalcFaktor   = 1000f;
    public const float InputRotateCalcFaktor  = 25000f;

    public const float InputZoomBrowserMultiplicator = 100f;
    public const float InputRotateBrowserMultiplicator = 100f;

    public const float InputScrollMinValue              = 0.05f ;
    public const float InputScrollAccelerationMinValue  = 0.1f  ;

    public const float InputMouseScrollCalcFaktor = 1f ;

    // Auslieferung Plugin-IDs
    public const int gatewayPluginID = 101;
    public const int gamePluginID    = 102;
    public const int chatPluginID    = 103;

#endregion


#region Globale Variable

    // Globale Datenhaltung variabel durch Benutzungswahl im Optionsmenü

    // BuildVersions
    public static bool BuildVersionDRALAVIA = true; // Wird beim Bau auf False gesetzt oder vom Game übergeben

    // Anpassung der Game - GUI 
    public static float GUIScreenFactor = 1f;
    public static float GUITextFactor = 1f; // SkalierungsFaktor der GUI-Textfelder

    // Camera
    public static bool cameraSmoothOption       = true;
    public static bool cameraYFix               = false;
    /// <summary>
    /// This is a percentage, 0..100, of the ortho interval.
    /// </summary>
    public static float cameraOrthoSnapArea     = 15; // Anteil im Bereich von orthoInterval in %, wo Camera auf den Arenawert springt (es soll den Spielraum einer Zone geben, muss auf den jeweiligen Background - Assets angepasst werden !)

    // Pixel per Unit => Referenzwert
    public static float pixelPerUnit            = 11.25f; // 1 unit = x Pixel
    /// <summary>
    /// This is computed once at type initialization from the initial pixelPerUnit; changing
    /// pixelPerUnit later does not update it. Example: 1928.5 / 11.25 ≈ 171.4 and 1444 / 11.25 ≈
    /// 128.4 units.
    /// </summary>
    public static Vector2 ArenaSize             = new Vector2(CGameGlobals.PixelXArena / pixelPerUnit, CGameGlobals.PixelYArena / pixelPerUnit);
    public static Vector2 ArenaPos              = Vector2.zero;

    // PerformanceSettings
    public static float PerformanceIndexMin     = 0.5f;
    public static float PerformanceIndexRef     = 1f; // PefMax

    // Touch - Input Faktoren
    public static float InputTouchScrollCalcFaktor          = 1;
    public static float InputAccelerationScrollCalcFaktor   = 10;

    // GUITimer
    public static float GUIAliveTimeStdText     = 3f; // SekundenWert wie lange ein StandardText auf der GUI verbleiben soll
    public static float GUIAliveTimeMovedText   = 3f; // SekundenWert wie lange ein MovedText auf der GUI verbleiben soll

#endregion


#region Globale Texte

    public static string NameGameObjectDBManager = "DBManager";
    public static string NameGameObjectGuiManager = "GuiManager";
    public static string NameGameObjectSceneManager = "SceneManager";
    public static string NameGameObjectSceneInit = "SceneINIT";
    public static string NameGameObjectSceneControl = "SceneControl";
    public static string NameGameObjectSoundManager = "SoundManager";
    public static string NameGameObjectUserManager = "UserManager";
    public static string NameGameObjectDevManager   = "DevManager";

    public static string NameGameObjectGameInit = "GameINIT";
    public static string NameGameObjectGameManager = "GameManager";
    public static string NameGameObjectInputManager   = "InputManager";
    

    // Texte von Szenarionamen
    public static string sceneNameMenu = "Menu";    // Der Szenenname des Menüs

#endregion

    //----------------------------------------------
    // Statische Getter von Eigenschaften
    //----------------------------------------------

    // Getter für ScreenAspektRatio
    public static float screenAspectRatio
    {
        get
        {
            // The longer side is always divided by the shorter, so portrait and landscape give the
            // same ratio, which is always at least 1; a zero-sized screen would divide by zero.
            if (Screen.width > Screen.height)
            {
                return (float)Screen.width / (float)Screen.height;
            }
            else
            {
                return (float)Screen.height / (float)Screen.width;
            }
        }
    }
}
