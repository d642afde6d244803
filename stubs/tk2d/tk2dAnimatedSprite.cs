// Stands in for the 2D Toolkit (tk2d) plug-in: a sprite that plays clips of a tk2dSpriteAnimation.
// Only the timing is kept (which clip, playing or not); no frame is drawn.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
    public tk2dSpriteAnimation anim;
    public int clipId = 0;
    public bool playAutomatically = false;

    private bool m_Playing = false;
    private float m_ClipTime = 0.0f;

    /// <summary>
    /// True from the start of a clip until a non-looping clip has shown its last frame.
    /// </summary>
    public bool Playing
    {
        get { return m_Playing; }
    }

    void Start()
    {
        if (playAutomatically && anim != null && clipId >= 0 && clipId < anim.clips.Length)
        {
            m_ClipTime = 0.0f;
            m_Playing = true;
        }
    }

    void Update()
    {
        if (!m_Playing)
            return;
        tk2dSpriteAnimationClip clip = anim.clips[clipId];
        m_ClipTime += Time.deltaTime;
        bool loops = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop
            || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.LoopSection
            || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong
            || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop;
        int frameCount = (clip.frames != null) ? clip.frames.Length : 0;
        if (!loops && (clip.fps <= 0 || m_ClipTime >= frameCount / clip.fps))
            m_Playing = false;
    }
}
