/// <summary>
/// Node contact carrying a CDralaviaLogLevel value, registered as Log Verbosity.
/// </summary>
[ContactFactoryAttribute("Log Verbosity")]
public class CLogVerbosityContact : CGenericNodeContactValue<CDralaviaLogLevel>
{
}
