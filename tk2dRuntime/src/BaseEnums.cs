/*
 * Declares shared enums for fade direction, system message windows and UV or vertex growth
 * directions, plus CGlobalValue, a record holding an id, a name, a Type, and string, int and float
 * values.
 */
using UnityEngine;
using System;

public enum FadeType
{
    NONE,
    IN,
    OUT
}

public enum SystemMessageWindow
{
    Win,
    Lose,
    Permission,
    Login,
    LevelUp,
    DailyBonus,
    PremiumMoneyBonus,
    Mail,
    Guild,
    Matchmaking
}

public enum EUVMode
{
    GROW_TOP_TO_BOTTOM,
    GROW_LEFT_TO_RIGHT,
    GROW_AUTODETECT
}

public enum EVertMode
{
    GROW_TOP_TO_BOTTOM,
    GROW_BOTTOM_TO_TOP,
    GROW_LEFT_TO_RIGHT,
    GROW_RIGHT_TO_LEFT
}

public struct CGlobalValue
{
    public int id;
	public string name;

	public Type type;
	
	public string valueString;
	
	public int valueInt;
	public float valueFloat;
}
