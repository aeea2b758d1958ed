/*
 * Runs a tutorial dialog whose text pages can each show a picture object inside an image panel.
 * While closed and unpaused, pressing up opens it; Confirm advances pages until the base dialog
 * sets m_end, and then Confirm closes it; Pause closes it while open. m_tutDialogs is indexed by
 * the base dialog's message IDs, so it needs one entry for each page. CDralaviaTutorialOpen
 * activates this object and supplies its arrow sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using DRALAVIA;

public class CDralaviaTutorial : CDralaviaDialog
{
    [System.Serializable]
	public class TutInfo
	{
		public bool showImage = false;
		/// <summary>
		/// Object switched on while its entry's page is shown; it must be assigned whenever
		/// showImage is true, because ShowMsg and CloseDialog call SetActive on it.
		/// </summary>
		public GameObject VisObject;
	}
	public TutInfo[] m_tutDialogs; 
	private GameObject Panel_img;
	
	
	protected override void Start ()
	{
		base.Start();
		
		Panel_img = transform.Find("Panel_img").gameObject;
		
		Panel_img.SetActive(false);
	}
	/// <summary>
	/// On the first activation OnEnable runs before Start, so Panel_img is still null and the guard
	/// skips it; on later activations every child under images is hidden, so no picture from an
	/// earlier visit stays visible.
	/// </summary>
	void OnEnable()
	{		
		if(Panel_img == null)
		{
			return;
		}
		
		Transform images = Panel_img.transform.Find("images");
				
		for(int i = 0; i < images.childCount; ++i)
		{
			images.GetChild(i).gameObject.SetActive(false);
		}
	}
	protected override void Update ()
	{
		if (m_DialogOpen && InputManager.Instance.m_playerActions.Pause.WasPressed)
		{
			CloseDialog();
			gameObject.SetActive(false);
			return;
		}
		
		if (!m_DialogOpen && InputManager.Instance.m_playerActions.Move.Up.WasPressed && !GameManager.Instance.Paused) 
		{
			m_DialogOpen = true;
			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00", PlayType.OneShot);
			if(CDralaviaSeasonManager.Instance && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
			{
				CDralaviaSeasonManager.Instance.SwitchSeason();
			}
			
			ShowMsg(-1);
			Time.timeScale = 1.0F;
			// Sets InputManager's dialog flag, which CloseDialog and the trigger exit in
			// CDralaviaTutorialOpen clear again.
			InputManager.Instance.m_dialogOpen = true;
			Panel_txt.SetActive (true);
			
		} 
		else if (m_DialogOpen && !m_end) 
		{
			if(InputManager.Instance.m_playerActions.Confirm.WasPressed) 
			{			
				CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00", PlayType.OneShot);
				ShowMsg(-1);         
			}
		} 
		else if (InputManager.Instance.m_playerActions.Pause.WasPressed) 
		{
			gameObject.SetActive(false);
		}  
		else if (m_end && InputManager.Instance.m_playerActions.Confirm.WasPressed)  
		{
			CloseDialog();
			gameObject.SetActive(false);
		}		
		
		if(m_DialogOpen)
		{
			if (m_player){
				m_player.StopRunning();
			}
			else{
				Debug.Log("Player = NULL");
			}
		}        
	}
	
	protected override void ShowMsg(int _param = -1) 
	{ 
		// Visibility of the picture panel follows the message about to be shown; the indices
		// are read before base.ShowMsg advances them.
		Panel_img.SetActive(m_tutDialogs[m_nextMessageID].showImage);
		
		// The previous page's picture is hidden only if this isn't the first page, that page had a
		// picture, and the next page uses a different object, so pages 2 and 3 that share one
		// object keep it on screen without toggling.
		if(m_nextMessageID != 0 && m_tutDialogs[m_currentMessageID].showImage && m_tutDialogs[m_currentMessageID].VisObject != m_tutDialogs[m_nextMessageID].VisObject)
		{
			m_tutDialogs[m_currentMessageID].VisObject.SetActive(false);
		}
		
		if(m_tutDialogs[m_nextMessageID].showImage)
		{
			m_tutDialogs[m_nextMessageID].VisObject.SetActive(true);			
		}
		
		base.ShowMsg();
		
		if (m_end) 
		{
			m_Arrow.enabled = false;
            m_end = true;
        } 
        
    } 
    
	public override void CloseDialog()
    {		        
        base.CloseDialog();
		
		if(m_tutDialogs[m_currentMessageID].showImage)
		{
			m_tutDialogs[m_currentMessageID].VisObject.SetActive(false);
		}
		
		Panel_img.SetActive(false);
		
		m_Arrow.enabled = true;
        InputManager.Instance.m_dialogOpen = false;
    }
    
    
}
