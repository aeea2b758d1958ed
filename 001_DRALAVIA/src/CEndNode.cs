/*
 * VSL end node that sets IsDone on its first update, which CGraph polls.
 */
using Dralavia.VSL;

[VSLNodeAttribute("End", "Logic/", CreateOutputExecutionNode = false)]
public class CEndNode : CVSLNode
{
	public bool IsDone
	{
		get;
		private set;
	}
	
	public override void Update()
	{
		base.Update();
		
		IsDone = true;
	}
}
