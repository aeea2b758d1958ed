using Dralavia.VSL;

// this is intended for a quick outcome for in case something happens.
// DO NOT USE THIS FOR LOGGING EVENTS OTHER THAN TRACKING
// LOGGING NODE AREN'T meant to track how many times let's say coins are collected -> use analytics events/graph for this	

[VSLNodeAttribute("Log", "Debug/")]
public class CLogNode: CVSLNode
{
	[NodeInputContactFieldAttribute("String")]
	private CStringContact LogStringContact;
	
	[NodeInputContactFieldAttribute("Verbosity")]
	private CLogVerbosityContact Verbosity;

	/// <summary>
	/// Output format example: ID 7 and text "hi" gives "VSL LOG (ID:007): hi".
	/// </summary>
	public override void Update()
	{
		base.Update();
		
		//NOTE: Use of debugger has disadvanteges. During framerate issues logging is very slow
		string logString = string.Format( "{0} (ID:{1}): {2}", "VSL LOG", ID.ToString("000"), LogStringContact.Value );
		CDralaviaDebug.Log( logString, CDralaviaLogType.Vsl, Verbosity.Value );
	}
}
