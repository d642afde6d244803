using UnityEngine;



/// <summary>
/// Static tuning values used by the gameplay scripts. The initializers are defaults that
/// InitExternStaticDataValues overwrites, except playTime and highscoreNameLength, which it leaves
/// as they are.
/// </summary>
class CM3Globals
{
    public static float hintDelay = 5;

    public static float delayDrop = .1f;

    public static int boardSize = 8;

    public static float backgroundFadeSpeed = .5f;

    public static float fallSpeedAcceleration = 1.5f;

    /// <summary>
    /// Play time in seconds. CM3PlaytimeOptionButton overwrites it with the chosen option.
    /// </summary>
    public static int playTime = 120;

    public static int substitutionMinConnectedCount = 5;

    public static float timeToWaitAfterLose = 1.5f;

    public static float timeToWaitAfterWin = 5;

    public static float equipmentFlySpeed = 5;

    public static float jewelDisappearTime = .25f;

    public static float equipmentFadeInSpeed = 2;

    public static float equipmentStarAnimationSpeed = 2;

    public static float endscreenTimeBetweenPointsAppear = 1;

    public static int pointsPerSecond = 100;

    public static int highscoreNameLength = 8;

    // CM3Jewel.Move moves in local space (up = +y) and gets CM3GameController's J_* values, whose
    // rows count from the top: its J_DOWN (3) is a fall to +y and its J_RIGHT (2) takes the jewel
    // with the larger x toward the smaller one.
    public const int direction_right = 1, direction_left = 2, direction_up = 3, direction_down = 4;


    /// <summary>
	/// Calls external static data init function to load the variables that need to bee set via some game options (like static game data via XML).
	/// </summary>
    public static void InitExternStaticDataValues(CStaticDataManager _manager)
    {   
    	hintDelay = _manager.GetFloat("hintDelay");
    	delayDrop = _manager.GetFloat("dropDelay");
    	boardSize = _manager.GetInt("boardSize");
    	// The data stores a fade time in seconds and the code keeps a speed, so a 2 second fade
    	// becomes 0.5 per second. A zero time gives an infinite speed.
    	backgroundFadeSpeed = 1f / _manager.GetFloat("backgroundTilesFadeTime");
    	fallSpeedAcceleration = _manager.GetFloat("fallSpeedAcceleration");
    	substitutionMinConnectedCount = _manager.GetInt("substitutionMinConnectedCount");
    	timeToWaitAfterLose = _manager.GetFloat("timeToWaitAfterLose");
    	timeToWaitAfterWin = _manager.GetFloat("timeToWaitAfterWin");
        equipmentFlySpeed = _manager.GetFloat("equipmentFlySpeed");
        jewelDisappearTime = _manager.GetFloat("jewelDisappearTime");
        // Time is turned into a rate here, so 0.5 seconds becomes 2 per second.
        equipmentFadeInSpeed = 1f / _manager.GetFloat("equipmentSpawnFadeInTime");
        equipmentStarAnimationSpeed = 1f / _manager.GetFloat("equipmentSpawnStarAnimationTime");
        endscreenTimeBetweenPointsAppear = _manager.GetFloat("endscreenTimeBetweenPoints");
        pointsPerSecond = _manager.GetInt("pointsPerSecond");
    }
}
