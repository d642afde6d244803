/*
 * Holds game-wide settings in one static class: build flags, screen and arena sizes, camera
 * tuning, depth layers, frame rate and effect quality bounds, input axis names and scroll factors,
 * GameObject name strings and plugin IDs. Const members are fixed at compile time and copied into
 * the code that reads them. Static fields such as GUIScreenFactor or pixelPerUnit can be changed
 * at run time.
 */
using UnityEngine;

namespace CommonUnity
{
public class CGameGlobals
{
    public const bool DevVersion								= true;
	public const string CoreDefinition							= "DRALAVIACore";
	public const string CannonCrackerDefinition					= "IASCC";
	public static bool BuildVersionDRALAVIA							= true;

	/// <summary>
	/// The long side is always divided by the short side, so the result is at least 1 in either
	/// orientation. 1024x768 and 768x1024 both give about 1.333, and a square screen gives 1.
	/// </summary>
	public static float screenAspectRatio 
	{	
		get	
		{
			if (Screen.width > Screen.height) //landscape mode
	            return (float)Screen.width / (float)Screen.height;
	        else
	            return (float)Screen.height / (float)Screen.width;
		}
	}

    public static float GUIScreenFactor							= 1.0f;
    public static float GUITextFactor							= 1.0f;

    public const float yTotalMax           						= 5.0f;
    public const float yTotalMin           						= -3.0f;
    public const float yTouchBorder								= 100.0f;

	
    public const uint ResolutionLowScreenX						= 480;
    public const uint ResolutionLowScreenY						= 320;		
    public const uint ResolutionMiddleScreenX					= 1400;
    public const uint ResolutionMiddleScreenY					= 1100;	
		
	//Quality
	public const string QualityLevelMobileGood					= "MobileGood";
	public const string QualityLevelMobileSimple				= "MobileSimple";
	public const string QualityLevelMobileFast					= "MobileFast";


    /// Camera 		///
    public static bool cameraSmoothOption						= true;
    public static bool cameraYFix								= false;
	public static float cameraOrthoSnapArea						= 15.0f;
	/// <summary>
	/// ArenaSize below is computed from this value only once, when the class is first initialized,
	/// so changing pixelPerUnit later does not resize the arena.
	/// </summary>
	public static float pixelPerUnit							= 7.68f;

    public const float cameraZoomDeltaTimeMultiplicator 		= 500.0f;
    public const float OrthoSizeBorder							= 1.0f;
    public const float cameraMaxZoom							= 1.0f;
    public const float cameraSmoothZoomMultiplicator			= 250.0f;
    public const float cameraSmoothZoomPositionMultiplicator 	= 400.0f;
    public const float cameraSmoothPositionMultiplicator 		= 300.0f;
    
    public const float parallaxLayerSpeedRelationFg				= 1.1f;
    public const float parallaxLayerSpeedRelationBg				= 0.1f;
    /// <summary>
    /// With the default 7.68, the arena is about 251.1 by 188.0 units (1928.5/7.68 and 1444/7.68).
    /// The pixel sizes repeat PixelXArena and PixelYArena, so both places must change together.
    /// </summary>
    public static Vector2 ArenaSize 							= new Vector2(1928.5f / pixelPerUnit, 1444.0f / pixelPerUnit);
	
	public static Vector2 ArenaPos								= Vector2.zero;
	
    public const float PixelXArena 								= 1928.5f;
    public const float PixelYArena								= 1444.0f;
	
	/// <summary>
	/// 4:3 is about 1.333, which is comparable with screenAspectRatio because that value is
	/// likewise never below 1.
	/// </summary>
	public const float screenAspectRatioNormal					= 4.0f / 3.0f;	

	/// <summary>
	/// The GUI layers take the outermost values (-10, -9 and 9, 10). The world foreground and
	/// background layers sit inside them (-5 to -3 and 3 to 5), and none of these constants uses
	/// zero.
	/// </summary>
	public const int DepthGUIForegroundLayer1					= -10;
	public const int DepthGUIForegroundLayer2					= -9;
	
	public const int DepthGUIBackgroundLayer1					= 9;
	public const int DepthGUIBackgroundLayer2					= 10;

	public const int DepthForegroundLayer1          			= -5;
	public const int DepthForegroundLayer2						= -4;
	public const int DepthForegroundLayer3          			= -3;

    public const int DepthBackgroundLayer1          			= 3;
	public const int DepthBackgroundLayer2						= 4;
    public const int DepthBackgroundLayer3          			= 5;

	/// Performance |Quality			///
	public const float FpsTimerDefaultValue						= 5.0f;
	/// <summary>
	/// Frame rate bounds rise from 15 to 60, with the reference value of 30 between them.
	/// </summary>
	public const int FpsMinValue             					= 15;
    public const int FpsRefValue             					= 30;
    public const int FpsMaxValue             					= 60;
		
	/// <summary>
	/// Effect-priority thresholds rise from 0 for low priority through 0.33 and 0.5 up to the
	/// maximum of 1.0.
	/// </summary>
	public const float EffectQualityMinValueLowPrioEffects		= 0.0f;
	public const float EffectQualityMinValueNormalPrioEffects	= 0.33f;
	public const float EffectQualityMinValueHighPrioEffects		= 0.5f;
	public const float EffectQualityMaxValue					= 1.0f;
	
	public static float PerformanceIndexMin						= 0.5f;
	public static float PerformanceIndexRef						= 1.0f;

    /// Input 		///

    public const string InputDefinitionFire						= "Fire1";
    public const string InputMouseScrollWheel					= "Mouse ScrollWheel";
    /// <summary>
    /// This is the same axis name as InputDefinitionFire, so both settings read one input.
    /// </summary>
    public const string InputButtonClick						= "Fire1";
    public const KeyCode KEY_BACK								= KeyCode.Escape;

    public const float InputZoomCalcFaktor              		= 0.5f;
    public const float InputZoomBrowserMultiplicator    		= 100.0f;

    public const float InputScrollMinValue              		= 0.05f;
    public const float InputScrollAccelerationMinValue  		= 0.1f;

    public static float InputTouchScrollCalcFaktor      		= 18.0f;
    public static float InputAccelerationScrollCalcFaktor		= 10.0f;

    public const float InputMouseScrollCalcFaktor				= 30.0f;


    /// GUI 		///
    public static float GUIAliveTimeStdText						= 3.0f;
    public static float GUIAliveTimeMovedText					= 3.0f;


    /// Déclaration des Identificateurs de Managers 		///
    public static string NameGameObjectDBManager				= "DBManager";
    public static string NameGameObjectGuiManager				= "GuiManager";
    public static string NameGameObjectSceneManager				= "SceneManager";
	public static string NameGameObjectSceneInit				= "SceneINIT"; 
	public static string NameGameObjectSceneControl				= "SceneControl";
	public static string NameGameObjectSoundManager				= "SoundManager";
    public static string NameGameObjectUserManager				= "UserManager";
	public static string NameGameObjectDevManager				= "DevManager";
	public static string NameGameObjectGameInit					= "GameINIT";
	public static string NameGameObjectGameManager				= "GameManager";
	public static string NameGameObjectInputManager				= "InputManager";

	/// Déclaration des Identificateurs de Plug-In-Scenen		///
	public static string sceneNameMenu							= "Menu";

	/// <summary>
	/// The plugin IDs are consecutive, from 101 to 103.
	/// </summary>
	public const int gatewayPluginID							= 101;
	public const int gamePluginID								= 102;
	public const int chatPluginID								= 103;
}


	
	
}
