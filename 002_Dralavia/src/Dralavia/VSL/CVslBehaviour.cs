using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the graph XML of a visual script; CGraph on the same object runs it.
/// </summary>
[Obfuscation(Exclude = true)]
public class CVslBehaviour : MonoBehaviour
{
    [SerializeField] private TextAsset m_XMLAsset;

    /// <summary>
    /// The graph XML: a root with a &lt;nodes&gt; and a &lt;links&gt; element.
    /// </summary>
    public TextAsset XMLAsset
    {
        get { return m_XMLAsset; }
    }
}
