using System.Runtime.CompilerServices;
using UnityEngine;

//====================================================================
// Audio Management
//====================================================================

#region Types
public enum AudioCategory
{
	/// <summary>
	/// The values are explicit. Changing them alters the meaning of any stored or serialized
	/// integer for a category.
	/// </summary>
	Music = 0,
	SoundEffects = 1,
	Speech = 2
}
#endregion


#region Interfaces
public interface CGuiButtonGroupCallback
{
	void OnSelection(CGuiButton _Button, bool _bSelected);
}
#endregion

#region Enums
/// <summary>
/// Unity serializes enum fields by their integer value. Inserting or reordering members silently
/// changes saved selections, so new members belong at the end.
/// </summary>
public enum Language
{
    Eng,
    Fre,
    Ger,
    Ita,
    Spa
}

public enum SwitchType
{
    next,
    prev
}

public enum BarAlignment
{
    left,
    right
}

/// <summary>
/// The same applies here: reordering members changes the meaning of serialized values.
/// </summary>
public enum PlayType
{
    Once,
    Loop,
    Complete,
    KeepCurrent
};


public enum SmokeType
{
    Low,
    High
}

public enum ResourceObjectType
{
    ReloadShine,
    SmokeLow,
    SmokeHigh,
    TargetDevice,
    Explosion,
    BulletCannonball,
    ShootLine
}

public enum PlayerType
{
    Player1,
    Player2
}

//Level loading stuf

public enum ScenePrioLevel
{
    Low,
    Normal,
    High
}

public enum CameraType
{
    Vertical,
    Horizontal
}

#endregion

#region Interfaces

public interface IGuiButtonFilter
{
	bool ButtonAllowed(CGuiButton _Button);
}

/**
 * All elements, that wish to "catch" the button up events implies this interface to capture the 
 * clicked-event.
 * */
public interface IGuiCallbackReceiver
{
	void OnGuiEvent(string _EventName, bool _bEventStart);
	void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier);
}

/**
 * Objects that implement this interface need to be called back from CGuiManager when the screen size is changed
 */
public interface IScreenUpdateReceiver
{
	void ScreenUpdate();
}
#endregion
