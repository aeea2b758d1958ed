/// <summary>
/// Singleton manager that forwards each update to a CLogicGui screen container; the container is
/// created on the first AddScreen, and updates do nothing until then.
/// </summary>
public class CScreenManager : CDralaviaManagerBase
{
	private static CScreenManager m_Instance = null;
	private CLogicGui m_GuiContainer = null;
	
	public static CScreenManager Instance
	{
		get{return m_Instance;}
	}
	
	protected override void OnAddManager()
	{
		m_Instance = this;
		
		// Adding the manager again drops any previous container.
		m_GuiContainer = null;
	}

	protected override void OnRemoveManager()
	{
		m_Instance = null;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		if(m_GuiContainer != null)
		{
			m_GuiContainer.OnUpdate();
		}
	}
	
	
	public void AddScreen(CGuiScreen _Screen)
	{
		if(m_GuiContainer == null)
		{
			m_GuiContainer = new CLogicGui();
		}
		
		m_GuiContainer.AddScreen(_Screen);
	}
}
