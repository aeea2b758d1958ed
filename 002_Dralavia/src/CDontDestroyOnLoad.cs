using System.Reflection;
using UnityEngine; 
	  
	/// <summary> 
	/// Attach this script as a parent to the root of a GameObject heirarchy that you want to have moved into the 
	/// "DontDestroyOnLoad" area at start.  Useful for audio elements, GUI, etc. 
	/// </summary> 
	[AddComponentMenu("DRALAVIACore/CDontDestroyOnLoad")] 
    [Obfuscation(Exclude = true)] 
	public class CDontDestroyOnLoad : MonoBehaviour 
	{ 
	    ///  
	    /// Awake() message 
	    ///  
	    public void Awake() 
	    { 
	        // Tell Unity that this object should persist in all scenes 
	        DontDestroyOnLoad(this); 
	    } 
	} 
