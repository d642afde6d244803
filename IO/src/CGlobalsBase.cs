public class CGlobalsBase
{
    #if DEBUG
    public const bool KGF_Debug_Console = true;
    public const bool KGF_Debug_AdminMenu = true;
    public const bool KGF_Debug_InstantLogin = false;
    #endif

    // 4:3
    public const int TargetScreenX = 1024;
    public const int TargetScreenY = 768;
    public const int SCREEN_DARKEN_TIMEOUT = 300;

    public const float TargetOrthoSize = 100;

    public const float OrthoSizeNormal = 125;

    public const float CameraDepthGame = -5;
    public const float GUIOrthoSize = 384;

    public const float TargetPhysicsDepth = 0.5f;

    public const int MaxTextureSize = 2048;

    // Layoutlayers are layers used while creating layouts to render the layout in one single (ortho) level and then move it to the scale / position you want.
    private static bool[] s_UsedLayers = new bool[16];
    private const int LayoutLayerFirst = 16;
    private const int LayoutLayerLast = 30;
    public const float LayoutCameraDepthDefault = 20;

    public const string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
    
    public const string androidAppId = "YOUR_APP_ID";

    // Just a template not the real thing
    public const string paymentRCPackageNameTemplate = ".test1.rcpackage";

    // Request a layout layer remember to free it later!
    public static int GetAndLockLayoutLayer()
    {
        for (int i = LayoutLayerFirst; i <= LayoutLayerLast; ++i)
        {
            if (s_UsedLayers[i - LayoutLayerFirst] == false)
            {
                s_UsedLayers[i - LayoutLayerFirst] = true;
                return i;
            }
        }
        CDralaviaDebug.LogError("No more layout layers available");
        return (31);
    }
    public static void FreeLockedLayoutLayer(int _Layer)
    {
        if (_Layer >= LayoutLayerFirst && _Layer <= LayoutLayerLast)
        {
            if (s_UsedLayers[_Layer - LayoutLayerFirst] == true)
            {
                s_UsedLayers[_Layer - LayoutLayerFirst] = false;
                return;
            }
        }
        CDralaviaDebug.LogError("Layout Layer " + _Layer + " is not locked at this time or an invalid layer!");
    }
	
	public static int ConvertLayerToMask(int _iLayer)
	{
		return (1 << _iLayer);
	}
}
