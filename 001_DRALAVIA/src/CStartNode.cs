/*
 * Trigger node that asks its container for an update when the graph starts, and on that update
 * sets each output that is a bool contact to true.
 */
using Dralavia.VSL;

[VSLNode("Start", "Events/", IsTriggerNode=true)]
[NodeOutputContact( "Started", typeof( CBoolContact ) )]
public class CStartNode : CVSLNode
{
	public override void OnVSLStarted(bool _isNew)
	{
		base.OnVSLStarted(_isNew);
		
		ParentContainer.NotifyNodeNeedsUpdate(this);
	}
	
	public override void Update()
	{
		base.Update();
		
		foreach( CNodeContact contact in m_Outputs )
		{
			CGenericNodeContactValue<bool> boolContact = contact as CGenericNodeContactValue<bool>;
			
			if (boolContact != null)
			{
				boolContact.Value = true;
			}
		}
	}
}
