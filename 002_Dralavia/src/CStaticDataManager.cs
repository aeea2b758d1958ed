/// <summary>
/// Static Data Manager
/// </summary>
public class CStaticDataManager : CDralaviaManagerBase
{
	//########################################################
	//										Instance
	//########################################################
	private static CStaticDataManager m_instance;
	/// <summary>
	/// liefert die CDataManager des Spiels
	/// </summary>
	public static CStaticDataManager Instance {
		// Fetches the instance from the master manager on first access and caches it;
		// OnRemoveManager clears the cache, so the next access fetches again.
		get {
			if( null == m_instance )
			{
				m_instance = CDralaviaMasterManager.Instance.Get<CStaticDataManager>();
			}
			return m_instance;
		}
	}


    //########################################################
    //										member
    //########################################################


    private CGlobalValueSet m_GlobalValues = new CGlobalValueSet();




    public CStaticDataManager( )
    {
    }


	/// <summary>
	/// Both files are parsed into the same m_GlobalValues set, game settings first and then audio;
	/// CGlobalValueSet.Parse decides how a name that appears in both files is resolved.
	/// </summary>
	protected override void OnAddManager()
	{
        //Load Game Settings
        InitData( LoadDataDocument( "Assets/Data/Resources/Data/GameSettings.xml" ) );

        //Load Audio Mixer
        InitData( LoadDataDocument( "Assets/Data/Resources/Data/Audio.xml" ) );
	}
	
	
	protected override void OnRemoveManager()
	{
		// Clearing the cached static lets Instance pick up a later manager from the master
		// manager.
		m_instance = null;
	}


    /// <summary>
    /// All lookups delegate to m_GlobalValues, so they only see names loaded in OnAddManager;
    /// before the manager is added, none of the loaded values are present.
    /// </summary>
    public float GetFloat(string _globalName)
    {
        return m_GlobalValues.GetFloat(_globalName);
    }


    public int GetInt(string _globalName)
    {
        return m_GlobalValues.GetInt(_globalName);
    }


    public string GetString(string _globalName)
    {
        // Returns the stored entry's raw ValueString instead of a converted number.
        return m_GlobalValues.GetValue(_globalName).ValueString;
    }


    public bool HasValue(string _globalName)
    {
        return m_GlobalValues.HasValue(_globalName);
    }

    public CGlobalValue GetValue( string _GroupName )
    {
        return m_GlobalValues.GetValue( _GroupName );
    }





    /// <summary>
	/// Load game setting xml file into a xml document.
	/// </summary>
    private Dralavia.Xml.XmlDocument LoadDataDocument(string aPath)
    {
        Dralavia.Xml.XmlDocument aSettingDocument = new Dralavia.Xml.XmlDocument();
        aSettingDocument.Load(aPath, true, false);

			if( null != aSettingDocument )
			{
				CDralaviaDebug.Log( "load xml data '' " + aPath );
				return aSettingDocument;
			}
			throw new GameConfigException( "error: load xml data '' " + aPath );
    }


    /// <summary>
	/// Initialize the game with all the configuration values.
	/// </summary>
    private void InitData(Dralavia.Xml.XmlDocument _document)
    {
        // Only the root element is handed on, and Parse reads the values from it into the shared
        // set.
        Dralavia.Xml.XmlElement DocumentElement = _document.DocumentElement;

        m_GlobalValues.Parse(DocumentElement);
    }

}

//########################################################
//########################################################
//                 EXCEPTION
//########################################################
//########################################################

public class GameConfigException : System.InvalidOperationException
{
    /// <summary>
    /// Deriving from InvalidOperationException means handlers catching that type also catch this
    /// one; the three constructors follow the usual exception pattern.
    /// </summary>
    public GameConfigException() { }
    public GameConfigException(string message) : base(message) { }
    public GameConfigException(string message, System.Exception inner) : base(message, inner) { }
}
