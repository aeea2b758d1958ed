/*
 * Latch node holding one bool. A Set pulse stores true, writes it to the Value output and fires On
 * Set; a Reset pulse stores false and fires On Reset. Each update writes Value to the output
 * again, so a value set through the property also reaches it.
 */
using Dralavia.VSL;

namespace Game
{
	[VSLNodeAttribute("Flip Flop", "Logic/", IsTriggerNode=true)]
	[NodeInputContactAttribute("Set", typeof(CExecContact))]
	[NodeInputContactAttribute("Reset", typeof(CExecContact))]
	[NodeOutputContactAttribute("On Set", typeof(CExecContact))]
	[NodeOutputContactAttribute("On Reset", typeof(CExecContact))]
	[NodeOutputContactAttribute("Value", typeof(CBoolContact))]
	public class CFlipFlopNode : CVSLNode
	{
		private CExecContact setExecOut;
		private CExecContact resetExecOut;
		private CBoolContact valueContact;
		
		public override void Update()
		{
			base.Update();
			
			CBoolContact boolContact = GetOutput("Value") as CBoolContact;
			boolContact.Value = Value;
		}
		
		public bool Value
		{
			get;
			set;
		}
	
		public override void Initialize(int id, string name)
		{
			// These names must match the contact attributes above, because each lookup is cast
			// with as and used or subscribed to directly.
			base.Initialize(id, name);
			
			setExecOut = GetOutput("On Set") as CExecContact;
			resetExecOut = GetOutput("On Reset") as CExecContact;

			valueContact = GetOutput("Value") as CBoolContact;
			
			CExecContact setExec = GetInput("Set") as CExecContact;
			setExec.OnExec += () =>
			{
				Value = true;
				
				valueContact.Value = Value;
				setExecOut.Execute();
				
			};
			
			CExecContact resetExec = GetInput("Reset") as CExecContact;
			resetExec.OnExec += () =>
			{
				Value = false;
				
				valueContact.Value = Value;
				resetExecOut.Execute();
				
			};
		}
	}
}
