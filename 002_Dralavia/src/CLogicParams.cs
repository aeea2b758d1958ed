/// <summary>
/// Start parameters handed to a logic through CLogic.OnParams; games derive their own.
/// </summary>
public class CLogicParams
{
    public string m_Identifier;
}
