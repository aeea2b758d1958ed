/*
 * Builds a scrolling credits screen from an XML file and keeps it moving. OnStart finds the
 * template title, header, text and image objects under the "Credits" object, loads the XML root
 * and passes it to CreateCredits. CreateCredits reads scroll settings, spacing, start position and
 * text scale into fields, then clones one template per entry under ScrolledElements, moving a
 * vertical cursor down before each one. The templates are destroyed afterwards. OnUpdate moves
 * ScrolledElements by the scroll speed times a delta time averaged over two-second windows, and
 * wraps or clamps it between the start and end heights. GoToMap and BackToMenu remove this logic
 * and add the loading-scene logic.
 */
using Dralavia.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A CLogic for the "Credits" scene; the constructor registers the newest instance for the static
/// Instance accessor and OnEnd clears it.
/// </summary>
public class CDralaviaCredits : CLogic
{
    protected GameObject m_Credits_UI;              // Canvas
    protected Text m_Credits_Text;                  // Text part

    // path of file to read
    protected string m_XMLPath = "Data/Credits.xml";
    /// <summary>
    /// GetFloatFromAttribute divides every float read from the XML by this value, so an attribute
    /// of 64 becomes 2. ReadScrollSettings and ReadStartPosition multiply some of those values back
    /// by it.
    /// </summary>
    protected float m_PPU = 32f;

    /// <summary>
    /// Parent of every cloned entry. OnUpdate moves this object, not the entries. It must be found
    /// before CreateCredits, because ReadScrollSettings and the Create methods use it.
    /// </summary>
    private GameObject m_ScrolledElementsGameObject;

    // class for called by loading screen
    private static CDralaviaCredits m_Instance = null;

    // Base GameObjects
    private GameObject m_CreditsTitleGameObject;
    /// <summary>
    /// The title, header, text and image objects are templates. ReadTextSizes scales them before
    /// any cloning, so clones inherit that scale, and OnStart destroys them once all clones exist.
    /// </summary>
    private GameObject m_CreditsHeaderGameObject;
    private GameObject m_CreditsTextGameObject;
    private GameObject m_ImageGameObject;      // one image


    // GUI default offset/position initial displayed
    private Vector2 m_Offset = new Vector2(0,200);           // Title start offset

    // offsets for default entries
    private float m_CreditsTitleOffsetY = 100f;     // Title offset
    /// <summary>
    /// Distances the cursor drops before each entry type. ReadDefaultOffsets replaces all four with
    /// XML values divided by m_PPU, and a missing attribute there sets that distance to 0.
    /// </summary>
    private float m_CreditsHeaderOffsetY = 50f;     // Header offset
    private float m_CreditsTextOffsetY = 50f;       // Text offset
    private float m_CreditsImageOffsetY = 300f;     // Image offset

    
    // scroll settings
    private float m_StartScrollPositionY = -300;
    /// <summary>
    /// This and the start height above are bounds on the local Y of ScrolledElements.
    /// ReadScrollSettings replaces both with XML values divided by m_PPU.
    /// </summary>
    private float m_EndScrollPositionY = 500f;
    /// <summary>
    /// Only the y component is ever set, by ReadScrollSettings; until then it is zero and the
    /// credits stand still.
    /// </summary>
    private Vector3 m_ScrollSpeed = new Vector3(0, 0, 0);
    /// <summary>
    /// When true, passing either bound jumps to the opposite bound; when false, the position is
    /// held at the bound it passed.
    /// </summary>
    private bool m_EndlessScroll = true;
    /// <summary>
    /// Frame time used for scrolling. OnUpdate seeds it with the first frame's Time.deltaTime, then
    /// replaces it after each window with the window length divided by the frames counted.
    /// </summary>
    private float m_deltaTimeAverageValue = 0f;
    /// <summary>
    /// Length in seconds of each averaging window.
    /// </summary>
    private float m_deltaTimeCalcDuration = 2f;
    private int m_deltaTimeCalcFrameCount = 0;
    /// <summary>
    /// Time left in the current window; starting at the window length means the first real average
    /// arrives about two seconds in.
    /// </summary>
    private float m_deltaTimeCalcTimer = 2f;

 
    // Use this for initialization
    public override void OnStart()
    {

        // Disable HUD
		if (DRALAVIA.CDralaviaGUIManager.GetInstance())
		{
			// The HUD is hidden only when a GUI manager exists.
			DRALAVIA.CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
		}

        base.OnStart();
     	
        // init GUI-Elements
		if (m_Credits_UI == null)
        {
            // Searched by name only when no canvas was assigned beforehand.
            m_Credits_UI = GameObject.Find("Credits");
		}	
        if (m_Credits_UI != null)
        {
            if (m_Credits_Text == null)
		    {
				GameObject _CreditsText = CUnityUtils.FindGameObject(m_Credits_UI, "txt_credits");
				if(_CreditsText)
				{
                    m_Credits_Text = _CreditsText.GetComponent<Text>();
                }
                else
                {
                    CDralaviaDebug.LogError("credits text not found!");
                }
            }
		
		}

        // ScrolledElements and the templates are looked up before the XML is read, because the
        // readers scale the templates and parent the clones under ScrolledElements.
        m_ScrolledElementsGameObject = CUnityUtils.FindGameObject(m_Credits_UI, "ScrolledElements");

        m_CreditsTitleGameObject = CUnityUtils.FindGameObject(m_Credits_UI, "Credits_Title");
        m_CreditsHeaderGameObject = CUnityUtils.FindGameObject(m_Credits_UI, "Credits_Header");
        m_CreditsTextGameObject = CUnityUtils.FindGameObject(m_Credits_UI, "Credits_Text");
        m_ImageGameObject = CUnityUtils.FindGameObject(m_Credits_UI, "Credits_Image");
        
        // create credits
		XmlNode rootNode = GetRootNodeFromXmlDocument(m_XMLPath);
		CreateCredits(rootNode);

        // delete base GameObjects
        GameObject.Destroy(m_CreditsTitleGameObject);
        // The templates are destroyed only after every clone has been instantiated, so only the
        // scrolled copies remain on screen.
        GameObject.Destroy(m_CreditsHeaderGameObject);
        GameObject.Destroy(m_CreditsTextGameObject);
        GameObject.Destroy(m_ImageGameObject);
    }

    public override void OnEnd()
    {
        // Clearing the static reference makes Instance return null once this logic has ended.
        m_Instance = null;
        base.OnEnd();
    }

    public CDralaviaCredits()
    {
        this.Scene = "Credits";

        // The instance is registered in the constructor rather than in OnStart, so Instance is set
        // as soon as the object exists.
        m_Instance = this;
    }

    public static CDralaviaCredits Instance
    {
        get
        {
            return m_Instance;
        }
    }


    /// <summary>
    /// Leaves the credits for the hub. It removes this logic, disables the GUI buttons, points the
    /// game manager at the map and "HUB_Area" instead of the title, adds the loading-scene logic
    /// and plays a sound.
    /// </summary>
    public void GoToMap()
    {
        // wechsle Szene nach Karte

        CLogicManager.Instance.RemoveLogic(this);

        DRALAVIA.CDralaviaGUIManager.GetInstance().DisableButtons();

        DRALAVIA.CDralaviaGameManager.GetInstance().m_goToTitle = false;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_goToMap = true;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "HUB_Area";

        // The flags are written before the loading logic is added, so they are already set when
        // that logic is created.
        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();

		CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
	}

    /// <summary>
    /// Same sequence as GoToMap, but both go-to flags are false and "MainMenu" is the target point;
    /// GUI buttons are not disabled here.
    /// </summary>
    public void BackToMenu()
    {
        CLogicManager.Instance.RemoveLogic(this);
        DRALAVIA.CDralaviaGameManager.GetInstance().m_goToTitle = false;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_goToMap = false;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "MainMenu";
        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
		CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_back_00");
	}

    /// <summary>
    /// A null argument keeps the default CMenuCreditsParams. An argument of another CLogicParams
    /// type makes the as-cast store null.
    /// </summary>
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        if (_Params != null)
        {
            m_params = _Params as CMenuCreditsParams;
        }
    }

    private CMenuCreditsParams m_params = new CMenuCreditsParams();

    // return the root node from the XML document to read the this data
    private XmlNode GetRootNodeFromXmlDocument(string pathRelativeToResources)
    {
        XmlDocument doc = new XmlDocument();
        CDralaviaFileLoader xmlFileString = CSingleton<CDralaviaFileLoader>.GetInstance();
        // The full path is the loader's absolute resources path for "Data" followed by the given
        // relative path.
        string path = xmlFileString.GetAbsoluteResourcesPath(string.Empty, "Data") + pathRelativeToResources;

        // Load's second flag is false in the editor and true in builds; the third flag is false in
        // both.
        if (CDralaviaAppInfo.IsInEditor())
        {
			doc.Load( path, false, false );
        }
        else
        {
			doc.Load( path, true, false );
        }
        
        if (doc != null)
        {
            CDralaviaDebug.Log("load xml data '' " + path);
        }
        else
        {
            throw new GameConfigException("error: load xml data '' " + path);
        }

        XmlElement root = null;
		if(doc != null)
			root = doc.DocumentElement;

        // Returns the document element, which is the node CreateCredits walks.
        return root;
    }
    
    // read given document and return it
    private XmlDocument LoadDataDocument(string aPath)
    {
        // Loads with the same flags as a build and returns the whole document rather than its
        // root.
        XmlDocument doc = new XmlDocument();
        doc.Load(aPath, true, false );
        
        if (doc != null)
        {
            CDralaviaDebug.Log("load xml data '' " + aPath);
        }
        else
        {
            throw new GameConfigException("error: load xml data '' " + aPath);
        }

        return doc;
    }

    public void CreateCredits(XmlNode rootNode)
    {
        // Without a root, nothing is created and the screen stays empty.
        if (rootNode == null)
        {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readSettings: rootNode is null");
            return;
        }
        

        // read all from xml
        foreach (XmlNode childNode in rootNode.ChildNodes)
        {
            // read settings to scroll
            if (childNode.Name.Equals("scrollSettings"))
            {
                ReadScrollSettings(childNode);
            }

            // read offsets
            else if (childNode.Name.Equals("defaultOffsets"))
            {
                ReadDefaultOffsets(childNode);
            }

            // read defined start position
            else if (childNode.Name.Equals("startPosition"))
            {
                ReadStartPosition(childNode);
            }

            // read the defined text sizes
            else if (childNode.Name.Equals("textSize"))
            {
                ReadTextSizes(childNode);
            }

            // read and create credit entries
            else if (childNode.Name.Equals("creditEntries"))
            {
                // Entries are cloned at the moment this node is reached. textSize, defaultOffsets
                // and startPosition affect them only if they come earlier in the file. Several
                // creditEntries nodes continue from the same cursor, and child names matching no
                // branch are skipped without a warning.
                CreateCreditEntries(childNode);
            }
        }
    }

    // read node with attributes about scrolling
    private void ReadScrollSettings(XmlNode node)
    {
        if (node == null)
        {
            int textId = GetIntFromAttribute(node, "textId");
            CDralaviaDebug.LogWarning("CCCMenuCredits.readSettings: rootNode is null");
            return;
        }
        
        CDralaviaDebug.Log("scrollSettings");

        // Both bounds arrive divided by m_PPU, so startScrollPositionY="-320" gives -10; a missing
        // attribute gives 0.
        m_StartScrollPositionY = GetFloatFromAttribute(node, "startScrollPositionY");
        m_EndScrollPositionY = GetFloatFromAttribute(node, "endScrollPositionY");
        // The parser divides the value by m_PPU, and this line multiplies it by 60 / m_PPU. So
        // scrollSpeed="32" gives 1 * 60 / 32 = 1.875 units per second.
        m_ScrollSpeed.y = GetFloatFromAttribute(node, "scrollSpeed") * 60.0f / m_PPU;

        // set current scroll position
        if (m_ScrolledElementsGameObject != null)
        {
            // ScrolledElements jumps to the start height as soon as the settings are read.
            m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_StartScrollPositionY, 0);
        }

        string endlessScroll = GetStringFromAttribute(node, "endlessScroll");
        if (endlessScroll != null)
        {
            // Only the exact text "false" turns endless scrolling off. A missing attribute comes
            // back empty from GetStringFromAttribute, so endless scrolling stays on.
            m_EndlessScroll = endlessScroll == "false" ? false : true;
        }
    }

    public void ReadDefaultOffsets(XmlNode node)
    {
        if (node == null)
        {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readOffsets: node is null");
            return;
        }

        // Each attribute is divided by m_PPU, so defaultTextOffsetY="64" sets 2. An absent
        // attribute sets 0 rather than keeping the field's default.
        m_CreditsTitleOffsetY = GetFloatFromAttribute(node, "defaultTitleOffsetY");
        m_CreditsHeaderOffsetY = GetFloatFromAttribute(node, "defaultHeaderOffsetY");
        m_CreditsTextOffsetY = GetFloatFromAttribute(node, "defaultTextOffsetY");
        m_CreditsImageOffsetY = GetFloatFromAttribute(node, "defaultImageOffsetY");
    }

    // read the start position from xml node
    private void ReadStartPosition(XmlNode node)
    {
        if (node == null)
        {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readStartPosition: node is null");
            return;
        }

        // X is multiplied back by m_PPU, so startOffsetX keeps its raw value (16 stays 16). Y
        // stays divided, so startOffsetY="64" puts the cursor at 2.
        m_Offset.x = GetFloatFromAttribute(node, "startOffsetX") * m_PPU;
        m_Offset.y = GetFloatFromAttribute(node, "startOffsetY");
    }

    // read the text sizes from xml node
    private void ReadTextSizes(XmlNode node)
    {
        if (node == null)
        {
            CDralaviaDebug.LogWarning("CCCMenuCredits.readStartPosition: node is null");
            return;
        }
    
        // Scales the templates themselves, so this node must come before creditEntries to reach
        // the clones. Values are divided by m_PPU (title="64" gives scale 2); 0 or a missing
        // attribute keeps the template's scale.
        if (m_CreditsTitleGameObject != null)
        {
            float textScale = GetFloatFromAttribute(node, "title");
            if (textScale != 0f)
            {
                SetTextScale(m_CreditsTitleGameObject, textScale);
            }
        }

        if (m_CreditsHeaderGameObject != null)
        {
            float textScale = GetFloatFromAttribute(node, "header");
            if (textScale != 0f)
            {
                SetTextScale(m_CreditsHeaderGameObject, textScale);
            }
        }
        
        if (m_CreditsTextGameObject != null)
        {
            float textScale = GetFloatFromAttribute(node, "text");
            if (textScale != 0f)
            {
                SetTextScale(m_CreditsTextGameObject, textScale);
            }
        }
    }

    // create entries for credits, reading over the xml node
    private void CreateCreditEntries(XmlNode rootNode)
    {
        if (rootNode == null)
        {
            CDralaviaDebug.LogWarning("CCCMenuCredits.loadXmlDocument: rootNode is null");
            return;
        }

        // read all entries
        foreach (XmlNode childNode in rootNode.ChildNodes)
        {
            // read text entry
            if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "text")
            {
                // The cursor drops before the entry is placed. With a text offset of 50 and
                // offsetY="32", y falls by 50 + 1 = 51 and the text is cloned at the new height.
                m_Offset.y -= (m_CreditsTextOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                CreateAndAddText(m_CreditsTextGameObject, GetText(childNode), GetTextAnchor(childNode));
            }
            // read header entry
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "header")
            {
                m_Offset.y -= (m_CreditsHeaderOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                CreateAndAddText(m_CreditsHeaderGameObject, GetText(childNode), GetTextAnchor(childNode));
            }
            // read image entry
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "image")
            {
                // For images, offsetY moves the cursor (divided by m_PPU) and is also passed as a
                // raw int that shifts only this image.
                m_Offset.y -= (m_CreditsImageOffsetY + GetFloatFromAttribute(childNode, "offsetY"));
                CreateAndAddImage(
                    GetStringFromAttribute(childNode, "name"),
                    GetIntFromAttribute(childNode, "offsetX"),
                    GetIntFromAttribute(childNode, "offsetY"),
                    GetFloatFromAttribute(childNode, "scaleX"),
                    GetFloatFromAttribute(childNode, "scaleY")
                );
            }
            // read title entry
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "title")
            {
                m_Offset.y -= m_CreditsTitleOffsetY + GetFloatFromAttribute(childNode, "offsetY");
                CreateAndAddText(m_CreditsTitleGameObject, GetText(childNode), GetTextAnchor(childNode));
            }
            // read space entry
            else if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "space")
            {
                // A space only moves the cursor, by offsetY divided by m_PPU.
                m_Offset.y -= GetFloatFromAttribute(childNode, "offsetY");
            }
            else
            {
                // Any other child is logged and skipped, including non-element nodes such as
                // comments or whitespace text.
                CDralaviaDebug.LogWarning("CCCMenuCredits.createCreditsFromXmlFile: Unknown xml node name: " + childNode.Name);
            }
        }
    }





    // create a text entry to be displayed
    public void CreateAndAddText(GameObject gameObject, string _text, int _anchorValue)
    {
        // create GUI-Text-Element
        GameObject newText = (GameObject)GameObject.Instantiate(gameObject, new Vector3(m_Offset.x, m_Offset.y, 10), Quaternion.identity);
        // SetParent keeps the world position given to Instantiate (cursor x, cursor y, z 10), so
        // the clone then moves along with ScrolledElements.
        newText.transform.SetParent(m_ScrolledElementsGameObject.transform);
        Text textGUIElement = newText.transform.GetComponent<Text>();
        if (!textGUIElement)
        {
            CDralaviaDebug.LogError("CreateAndAddText: text script not found");
        }

        textGUIElement.text = _text;
        
        // textAnchorValue should be between 1 and 9 (default) or other value(modified)
        if (_anchorValue > 0)
        {
            try
            {
                // Anchor 1..9 maps to TextAnchor 0..8, UpperLeft through LowerRight, so anchor 5
                // gives MiddleCenter. A value of 0, or the -1 from GetTextAnchor, keeps the
                // template's alignment.
                TextAnchor textanchor = (TextAnchor)(_anchorValue - 1);
                textGUIElement.alignment = textanchor;
            }
            catch (System.Exception e)
            {
                CDralaviaDebug.LogError("CreateAndAddText Textanchor Error: " + e.Message);
            }
        }
    }

    // create a image entity to be displayed
    public void CreateAndAddImage(string _ImageName, int imageOffsetX, int imageOffsetY, float scaleX, float scaleY)
    {
        // create GUI-Text-Element
        GameObject newImage = (GameObject)GameObject.Instantiate(m_ImageGameObject, new Vector3(m_Offset.x + imageOffsetX, m_Offset.y + imageOffsetY, 10), Quaternion.identity);
        newImage.transform.SetParent(m_ScrolledElementsGameObject.transform);

        // init image entry
        SpriteRenderer renderer = newImage.GetComponent<SpriteRenderer>();
        // With an empty name, the template's sprite is kept.
        if (_ImageName != string.Empty)
        {
            Sprite texture = DRALAVIA.CDralaviaCreditsSprites.Instance.GetSprite(_ImageName);
            renderer.sprite = texture;
        }
        // SetImageScale acts only if the clone has an Image component.
        SetImageScale(newImage, scaleX, scaleY);
    }

    // get the text entry from the inner text
    private string GetText(XmlNode node)
    {
        try
        {
            // InnerText joins the text of all descendants of the entry node.
            return node.InnerText;
        }
        catch (System.Exception)
        {
        }

        return string.Empty;
    }

    // extract a string value from a given attribute of a given node
    private string GetStringFromAttribute(XmlNode node, string attributeName)
    {
        try
        {
            // A missing attribute or any failed lookup yields an empty string rather than null.
            XmlNode specifiedAttribute = node.Attributes[attributeName];
            if (specifiedAttribute != null)
            {
                return specifiedAttribute.InnerText;
            }
        }
        catch (System.Exception)
        {
        }
        
        return string.Empty;
    }


    // extract a int value from a given attribute of a given node
    private int GetIntFromAttribute(XmlNode node, string attributeName)
    {
        string value = node.Attributes[attributeName].InnerText;

        if (value != null)
        {
            try
            {
                // Parsed with the current culture and not divided by m_PPU; text that fails to
                // parse gives 0 and logs a warning.
                return int.Parse(value);
            }
            catch (System.Exception)
            {
                CDralaviaDebug.LogWarning("CCCMenuCredits.getIntFromXmlNode: Cannot parse value for:" + attributeName + " in node " + node.Name);
                return 0;
            }
        }

        return 0;
    }

    // extract a float value from a given attribute of a given node
    private float GetFloatFromAttribute(XmlNode node, string attributeName)
    {
        // A missing attribute gives 0 without a warning.
        string value = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;

        if (value != null)
        {
            try
            {
                // The invariant culture makes "1.5" parse the same way on every locale; every
                // result is divided by m_PPU.
                return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) / m_PPU;
            }
            catch (System.Exception)
            {
                CDralaviaDebug.LogWarning("CCCMenuCredits.getFloatFromXmlNode: Cannot parse value for:" + attributeName + " in node " + node.Name);
                return 0f;
            }
        }

        return 0f;
    }

    private int GetTextAnchor(XmlNode _childNode)
    {
        int alignment = -1;

        try
        {
            // If the node has no anchor attribute, the attribute lookup inside GetIntFromAttribute
            // throws. This catch then leaves -1, which CreateAndAddText treats as no anchor.
            alignment = GetIntFromAttribute(_childNode, "anchor");
        }
        catch
        {
            CDralaviaDebug.LogWarning("Textanchor not set!");
        }        
        
        return alignment;
    }

    // set the scale for a given text GUI-Text-Element
    private void SetTextScale(GameObject textGameObject, float scale)
    {
        if (textGameObject != null)
        {
            Text     textGUIElement = textGameObject.GetComponent<Text>();
            if (textGUIElement != null)
            {
                // Applies a uniform scale on x and y with z left at 1; objects without a Text
                // component stay unchanged.
                textGUIElement.transform.localScale = new Vector3(scale, scale, 1);
            }
        }
    }

    // set scale for given image
    private void SetImageScale(GameObject imageGameObject, float scaleX, float scaleY)
    {
        if (imageGameObject != null)
        {
            Image   imageGUIElement = imageGameObject.GetComponent<Image>();
            if (imageGUIElement != null)
            {
                imageGUIElement.transform.localScale = new Vector3(scaleX, scaleY, 1);
            }
        }
    }
    public override void OnUpdate()
    {
        // Seeds the average with the first frame's time so scrolling starts before the first
        // window closes.
        if (m_deltaTimeAverageValue == 0.0f)
            m_deltaTimeAverageValue = Time.deltaTime;

        if (m_deltaTimeCalcTimer > 0f)
        {
            m_deltaTimeCalcFrameCount++;
            m_deltaTimeCalcTimer -= Time.deltaTime;
            if (m_deltaTimeCalcTimer <= 0f)
            {
                // Average frame time over the window: 120 frames in 2 seconds gives 2 / 120 ≈
                // 0.0167. The counter and timer then reset for the next window.
                m_deltaTimeAverageValue = m_deltaTimeCalcDuration / (float)m_deltaTimeCalcFrameCount;
                m_deltaTimeCalcFrameCount = 0;
                m_deltaTimeCalcTimer = m_deltaTimeCalcDuration;
            }
        }
        // scroll with timebased speed
        m_ScrolledElementsGameObject.transform.localPosition += m_ScrollSpeed * m_deltaTimeAverageValue;
        base.OnUpdate();

        // end position
        if (m_ScrolledElementsGameObject.transform.localPosition.y > m_EndScrollPositionY)
        {
            // Past the end height, endless mode restarts from the start height; otherwise the
            // position is held at the end. Both cases reset x to 0.
            if (m_EndlessScroll)
            {
                m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_StartScrollPositionY, 0);
            }
            else
            {
                m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_EndScrollPositionY, 0);
            }
        }
        // begin position
        else if (m_ScrolledElementsGameObject.transform.localPosition.y < m_StartScrollPositionY)
        {
            // Below the start height, which only a negative speed reaches: endless mode jumps to
            // the end height, otherwise the position is held at the start.
            if (m_EndlessScroll)
            {
                m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_EndScrollPositionY, 0);
            }
            else
            {
                m_ScrolledElementsGameObject.transform.localPosition = new Vector3(0, m_StartScrollPositionY, 0);
            }
        }
    }
}
