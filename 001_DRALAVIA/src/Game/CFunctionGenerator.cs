/*
 * Empty MonoBehaviour in namespace Game; it declares no members.
 */
using UnityEngine;

namespace Game
{
	public class CFunctionGenerator: MonoBehaviour
	{
	    
	}
}
