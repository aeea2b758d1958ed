using UnityEngine;

/// <summary>
/// Facts about the running application.
/// </summary>
public class CDralaviaAppInfo
{
    // "<version>_<build>"; the download manager reads the first part.
    public static string BuildNumber = "1_0";

    public static bool IsInEditor()
    {
        return Application.isEditor;
    }
}
