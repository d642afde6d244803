/*
 * Holds a set of named sprite animation clips, each with frames, a frame rate, a loop start and a
 * wrap mode, and finds a clip by name.
 */
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode {Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single}

    public tk2dSpriteAnimationFrame[] frames;
    public string name = "Default";
    public float fps = 30;
    public int loopStart = 0;
    public WrapMode wrapMode = WrapMode.Loop;
}

[AddComponentMenu("2D Toolkit/Backend/tk2dSpriteAnimation")]
public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips;

    /// <summary>
    /// Linear search that returns the index of the first clip whose name matches exactly, or -1.
    /// </summary>
    public int GetClipIdByName(string name) {
        for (int i = 0; i < clips.Length; ++i)
            if (clips[i].name == name)
                return i;
        return -1;
    }
}
