using UnityEngine;

/// <summary>
/// Facts about the running application.
/// </summary>
public static class CDralaviaAppInfo
{
    // Build and flag, joined by '_' (DownloadManager splits it).
    private const string BUILD_NUMBER = "1_0";

    public static bool IsInEditor()
    {
        return Application.isEditor;
    }

    public static string BuildNumber
    {
        get { return BUILD_NUMBER; }
    }
}
