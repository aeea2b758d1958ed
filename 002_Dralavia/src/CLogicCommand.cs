/// <summary>
/// Holds a logic instance and its parameters together with one of five operations: add, exclusive
/// add, or one of three kinds of removal. ToString prints all three values on separate lines and
/// writes null for a missing logic or parameter.
/// </summary>
public class CLogicCommand
{
    //Attribute
    private CLogic m_Logic;
    private CLogicParams m_Param;

    public enum ECommand
    {
        ADD,
        ADD_EXCLUSIVE,
        REMOVE,
        REMOVE_SINGLE,
        REMOVE_ALL
    }

    //Attribute
    private ECommand m_eCommand;

    public CLogicParams Param
    {
        get { return m_Param; }
        set { m_Param = value; }
    }

    public CLogic Logic
    {
        get { return m_Logic; }
        set { m_Logic = value; }
    }

    public ECommand Command
    {
        get { return m_eCommand; }
        set { m_eCommand = value; }
    }

    public override string ToString()
    {
        return "Command: " + m_eCommand.ToString() + "\n" +
               "Logic: " + ((m_Logic != null) ? m_Logic.ToString() : "null") + "\n" +
               "Param: " + ((m_Param != null) ? m_Param.ToString() : "null") + "\n";
    }
}
