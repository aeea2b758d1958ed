/*
 * Node container that passes OnFinished on to each contained node that is a CVSLNode, skipping
 * others.
 */
using UnityEngine;

public class CFNFNodeContainer : Dralavia.VSL.CVSLNodeContainer {
	
	public void OnFinished()
	{
		foreach(CNode node in m_Nodes)
		{
			Dralavia.VSL.CVSLNode vslNode = node as Dralavia.VSL.CVSLNode;
			if (vslNode != null)
			{
				vslNode.OnFinished();
			}
		}
	}
}
