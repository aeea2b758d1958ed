using UnityEngine;

/// <summary>
/// Developer overlay manager: owns the fps, error and output text objects and exposes itself
/// through Instance between add and remove.
/// </summary>
public class CDevManager : CDralaviaManagerBase
{
	protected bool						bGUI;

	protected float						FPSTimer			= 0;

	protected GameObject				fpsTextObj;
	protected CGuiTextBox				fpsText;
	protected int						fpsCount			= 0;

	protected GameObject				errorTextObj;
	public static GUIText				errorText;

	protected GameObject				outputTextObj;
	protected GUIText					outputText;
	protected float						m_fOutputTimer		= 0;

	protected float						m_fOutputTimerDefaultValue = 10.0f;

	private int							m_TimerIdx			= 0;
	/// <summary>
	/// Ring buffer of the last 60 frame durations; its size must match the 60 used in CalcFPS.
	/// </summary>
	private float[]						m_FrameTimes		= new float[60];
	private string						m_InfoText			= string.Empty;

	private bool 						m_bEnableFpsText = false;
	
	public string InfoText
	{
		get { return m_InfoText; }
		set { m_InfoText = value; }
	}

	static private CDevManager			s_Instance;
	static public CDevManager Instance
	{
		get	{ return s_Instance; }
	}
	
	public bool GUIActive
	{
		set
		{
			bGUI = value;
			
			if (bGUI)
			{
				if (fpsText != null)
				{
					fpsText.enabled = true;
				}
				// errorText and outputText are created by TextInit, so this setter must not run
				// before TextInit has been called.
				errorText.enabled = true;
				outputText.enabled = true;
			}
			else
			{
				if (fpsText != null)
				{
					fpsText.enabled = true;
				}
				errorText.enabled = false;
				outputText.enabled = false;
			}
		}
		
		get
		{
			return bGUI;
		}
	}

	public bool EnableFpsText
	{
		get { return m_bEnableFpsText; }
		set { m_bEnableFpsText = value; }
	}
	
	protected override void OnAddManager()
	{
		TextInit();
		// TextInit comes first so the text objects exist when GUIActive dereferences them.
		GUIActive		= true;
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		s_Instance	= null;
		base.OnRemoveManager();
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		// Called every update so the fps text gets created once EnableFpsText turns on, and its
		// font gets assigned once the font data is loaded.
		TextInit();
		CalcFPS(aTimeElapsed);

		if( CInputManager.Instance != null &&
		    CInputManager.Instance.ActivatedScrolling == true  )
		{
			// the following code should be triggered from CommunityDev, since there is no use of this function, we use it:
			CSceneManager.Instance.StartDeviceQualityTest();
				
		}
	}
	
	// will be called whenever a CGuiScreen is hidden/shown.
	public void UpdateFPSTextLayer()
	{
		if( fpsTextObj == null ) 
		{ 
			return; 
		}

		// find camera with highest depth that is enabled and below some arbitrary threshold below UI depths
		Object[] screens 	= Object.FindObjectsOfType( typeof(CGuiScreen) );
		// Start below any real camera depth so the first enabled screen under 99 wins.
		float depth 		= -1000.0f;
		int layer			= -1;
		for( int i = 0 ; i < screens.Length ; ++i )
		{
			CGuiScreen screen = screens[i] as CGuiScreen;
			if( screen.GuiCamera.enabled == true && screen.GuiCamera.depth > depth && screen.GuiCamera.depth < 99.0f )
			{
				// Screens with depth 99 or more are skipped, which keeps the fps text off the top
				// UI layers.
				layer = screen.Layer;
				depth = screen.GuiCamera.depth;
			}
		}

		// update layer of fps text
		if( layer > -1 )
		{
			fpsTextObj.layer = layer;
		}
	}
	
	protected virtual void TextInit()
	{
		if (fpsTextObj == null && m_bEnableFpsText )
		{
			fpsTextObj = CGuiCreator.CreateGuiTextBox(null);
			fpsText = fpsTextObj.GetComponent<CGuiTextBox>();
			// Keeps the overlay alive across scene loads, which is why the null checks create it
			// only once.
			fpsTextObj.AddComponent<CDontDestroyOnLoad>();
			fpsText.Text = "";
			fpsText.transform.position = new Vector3(512, 384, 9.99f); //HACK there is currently a bug where the font sometimes renders at twice the size. This is a workaround.
			fpsText.gameObject.layer = 16;
			fpsText.name = "FpsText";
			fpsText.AlignH = CGuiElement.EAlignH.Right;
			fpsText.AlignV = CGuiElement.EAlignV.Top;
			fpsText.Size = new Vector2(500,100);
			fpsTextObj.AddComponent<CGuiPositionAdjComponent>();
			// call to update fps text layer
			UpdateFPSTextLayer();
			
		}

		Renderer textRendererComponent = null;
		if (fpsText != null)
		{
			textRendererComponent = fpsText.gameObject.GetComponent<Renderer>();
			// Font assignment is retried on every call until a font is found, since the font data
			// may load after the text box is created.
			if (fpsText.m_TextMesh != null && fpsText.m_TextMesh.font == null && fpsText.gameObject != null && textRendererComponent != null)
			{
				Object[] allLoadedFonts = Resources.FindObjectsOfTypeAll(typeof(tk2dFontData));
				if (allLoadedFonts != null && allLoadedFonts.Length>0)
				{
					foreach(Object font in allLoadedFonts)
					{
						if (font.name.Contains("RionSans"))
						{
							tk2dFontData fontData = font as tk2dFontData;
							if (fontData == null)
							{
								CDralaviaDebug.Log("fontData == null");
							}
							fpsText.m_TextMesh.font = fontData;
							fpsText.m_TextMesh.scale = new Vector3(0.8f, 1.0f, 1.0f);
							textRendererComponent.material = fontData.material;	
							// Anchor and Init must be set after the font, or the right-top
							// alignment is not applied.
							fpsText.m_TextMesh.anchor = TextAnchor.UpperRight; //HACK - this is the only way to ensure the alignment is actually updated until this issue has been resolved.
							fpsText.m_TextMesh.Init(true); //HACK - this is the only way to ensure the alignment is actually updated until this issue has been resolved.
							break;
						}
					}
				}
			}
		}
		
		if (errorTextObj == null)
		{
			errorTextObj = new GameObject("ErrorText");
			errorText = errorTextObj.AddComponent<GUIText>();
			errorTextObj.AddComponent<CDontDestroyOnLoad>();
			errorText.text = "";
			// GUIText positions are in viewport units, so 0.5 is the screen centre.
			errorText.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
		}

		if ( outputTextObj == null )
		{
			outputTextObj = new GameObject("OutputText");
			outputText = outputTextObj.AddComponent<GUIText>();
			outputTextObj.AddComponent<CDontDestroyOnLoad>();
			outputText.text = "";
			outputText.transform.position = new Vector3(0.80f, 0.99f, 0.5f);
		}
	}

	protected virtual void CalcFPS(float aTimeElapsed)
	{
		if ( m_bEnableFpsText && GUIActive)
		{
			if (m_TimerIdx >= 60)
			{
				// Wraps the write index so the oldest frame time is overwritten.
				m_TimerIdx = 0;
			}
			m_FrameTimes[m_TimerIdx] = aTimeElapsed;
			
			float cumulatedTimes = 0;
			for (int i = 0; i < 60; ++i)
			{
				cumulatedTimes += m_FrameTimes[i];
			}
			// Averages over the whole buffer; until 60 frames are recorded the zeros make the
			// value too high, e.g. 10 frames at 0.02s give 60/0.2 = 300.
			float cumulatedFps = 60f / cumulatedTimes;
			m_TimerIdx++;

			fpsText.Text = string.Format("{0:F1} {1}", cumulatedFps, m_InfoText);
		}
	}

	public void ShowOutputText( string _outputText )
	{
		// Resets the display timer to the default of 10 seconds.
		m_fOutputTimer = m_fOutputTimerDefaultValue;
		outputText.text = _outputText;
	}
}
