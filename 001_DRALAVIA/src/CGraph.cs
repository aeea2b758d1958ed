/*
 * Builds and runs a visual-script graph for a CVslBehaviour. Awake initializes from a behaviour on
 * the same object if one is present. Initialize parses the behaviour's XML asset into a new
 * container, starts it and finds its end node. Update then ticks the container each frame until
 * that end node reports done.
 */
using System;
using UnityEngine;

public class CGraph : MonoBehaviour
{
    #region Variables

    private CFNFNodeContainer m_NodeContainer;
    private CVslBehaviour m_Behaviour;

    private CEndNode m_EndNode;

    #endregion

    #region Properties

    public CFNFNodeContainer NodeContainer
    {
        get { return m_NodeContainer; }
        set { m_NodeContainer = value; }
    }

    public CVslBehaviour Behaviour
    {
        get { return m_Behaviour; }
    }

    public bool Initialized
    {
        get { return m_NodeContainer != null; }
    }

    public bool IsDone
    {
        get
        {
            // Without an end node in the graph this stays false, so Update keeps ticking the
            // container.
            return Initialized && m_EndNode != null && m_EndNode.IsDone;
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// A second call throws, since Initialized turns true as soon as the container is assigned,
    /// before parsing.
    /// </summary>
    public void Initialize( CVslBehaviour Behaviour )
    {
        if (Initialized)
        {
            throw new InvalidOperationException("Graph is already initialized, cannot initialize again.");
        }

        m_Behaviour = Behaviour;

        m_NodeContainer = new CFNFNodeContainer();
        m_NodeContainer.VslBehaviour = m_Behaviour;

        m_NodeContainer.ParseXML( m_Behaviour.XMLAsset );

        m_NodeContainer.OnVSLStarted( true );

        m_EndNode = m_NodeContainer.GetNode<CEndNode>();
    }

    #endregion

    #region Unity

    void Awake()
    {
        CVslBehaviour Behaviour = GetComponent<CVslBehaviour>();

        if (Behaviour != null && !Initialized)
        {
            Initialize(Behaviour);
        }
    }

    void Update()
    {
        if (Initialized && !IsDone)
        {
            m_NodeContainer.Update();
        }
    }

    #endregion
}
