// Stands in for the 2D Toolkit (tk2d) plug-in: one frame of a tk2dSpriteAnimationClip.
[System.Serializable]
public class tk2dSpriteAnimationFrame
{
}
