/// <summary>
/// One shared instance of a plain class, created on first request.
/// </summary>
public class CSingleton<T> where T : class, new()
{
    private static T s_Instance = null;

    public static T GetInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = new T();
        }
        return s_Instance;
    }
}
