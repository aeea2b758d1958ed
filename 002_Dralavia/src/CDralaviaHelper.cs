/// <summary>
/// Fixed platform values: a maximum texture size of 4096, plus loading-screen calls that do
/// nothing.
/// </summary>
public class CDralaviaHelper
{
    public static int GetMaxSupportedTextureSize()
    {
        return 4096;
    }

    public static void ShowLoadingScreen(bool _Show)
    {
    }

    public static void SetLoadingIndicatorPos(float _PosX, float _PosY)
    {
    }
}
