using UnityEngine;

/// <summary>
/// fading tile for the scoreboard
/// </summary>
public class CM3BackgroundTile: MonoBehaviour
{
    /// <summary>
    /// storing the childs
    /// </summary>
    SpriteRenderer[] forthAndBackRenderer;

    /// <summary>
    /// hold the forth spriterenderer
    /// </summary>
    SpriteRenderer  Forth{ get { return forthAndBackRenderer[1];} }
    /// <summary>
    /// hold the back spriterenderer
    /// </summary>
    SpriteRenderer  Back{ get { return forthAndBackRenderer[0];}  }

    /// <summary>
    /// is the gameobject fading in or out 
    /// </summary>
    bool fadeIn  = false;

    /// <summary>
    /// is this move already a fading one? (or nearly finished)
    /// </summary>
    bool fading = false;

    /// <summary>
    /// gets true if its fading in or out
    /// </summary>
    public bool Fading  { get { return fading; } }

    /// <summary>
    /// When set, this fades only the forth sprite, every frame, with no stop at zero, and
    /// separately from the fading flag.
    /// </summary>
    public bool fadeOutFront = false;
    /// <summary>
    /// the original alpha value of renderer @Forth
    /// </summary>
    static float forthAlpha = float.NaN;

    /// <summary>
    /// fade = 0.0f, don't fade = 1.0f
    /// </summary>
    float fadePercentage;
    public float FadePercentage
    {
        get
        {
            return fadePercentage;
        }
        set
        {
            fadePercentage = value;
            // bound fadePercentage
            if(fadePercentage < 0.0f)
            {
                fadePercentage = 0.0f;
                // Reaching either bound ends the fade, so a fade stops itself at fully shown or
                // fully hidden.
                fading = false;
            }
            else if(fadePercentage > 1.0f)
            {
                fadePercentage = 1.0f;
                fading = false;
            }
            SetPercentageForAllRenderer(fadePercentage);
        }
    }

    /// <summary>
    /// search the other gameobject for the both texture renderers
    /// </summary>
    void Awake()
    {
        forthAndBackRenderer = new SpriteRenderer[2];
        forthAndBackRenderer[0] = transform.Find("back").GetComponent<SpriteRenderer>();
        forthAndBackRenderer[1] = transform.Find("forth").GetComponent<SpriteRenderer>();
        // A tile that wakes before any InitForthAlpha saves its own forth alpha first, so the draw
        // below does not write NaN into it.
        if (float.IsNaN(forthAlpha)) InitForthAlpha();

        // Setting it through the property draws the tile fully visible and leaves fading false.
        FadePercentage = 1.0f;
    }

    /// <summary>
    /// update the gameobject if its fading
    /// </summary>
    void Update()
    {
        if (fadeOutFront)
        {
            Color _color = Forth.color;
            // The forth sprite loses 75% of its original alpha per unit of fade speed each second.
            _color.a -= forthAlpha * 0.75f
                * CM3Globals.backgroundFadeSpeed * CUtils.DeltaTime;
            Forth.color = _color;
        }

        if (!fading) 
            return;

        FadePercentage = FadePercentage 
            + (fadeIn ? 1 : -1) * CM3Globals.backgroundFadeSpeed * CUtils.DeltaTime;
    }

    /// <summary>
    /// called by CM3GameController when a match lights the tile
    /// </summary>
    public void FadeIn()
    {
        fadeIn = true;
        fading = true;
    }

    /// <summary>
    /// called by CM3FinishManager to fade all bgtiles out once
    /// </summary>
    public void FadeOut()
    {
        fadeIn = false;
        fading = true;
    }

    /// <summary>
    /// default query
    /// </summary>
    /// <returns>true = visible complete, false = fading or invisible</returns>
    public bool IsFadedIn()
    {
        if (Fading) 
            return false;

        // Exact float compare, so this is true only after the bound clamped the alpha to 1 or
        // SetVisible set it.
        return Back.color.a == 1.0f;
    }

    /// <summary>
    /// Asks if the tile is completly visible or fading in at the moment. This is used to prevent 
    /// players to remove textile which are just fading in.
    /// </summary>
    /// <returns>true = visible or fading in, false = anything else</returns>
    public bool IsFadedInOrFadingIn()
    {
        // && binds tighter than ||, so this reads IsFadedIn() || (fadeIn && fading).
        return IsFadedIn() || fadeIn && fading;
    }

    /// <summary>
    /// shows or hides the tile at once and stops any fading.
    /// </summary>
    /// <param name="b">true = visible, false = invisible</param>
    public void SetVisible(bool b)
    {
        // Writes the field directly, skipping the clamp logic, then draws the tiles explicitly.
        fadePercentage = b ? 1 : 0;
        fading = false;
        SetPercentageForAllRenderer(FadePercentage);
    }

    private void SetPercentageForAllRenderer(float f)
    {
        Color _color = Back.color;
        _color.a = f;
        Back.color = _color;

        _color = Forth.color;
        _color.a = f * forthAlpha;
        Forth.color = _color;
    }

    /// <summary>
    /// fixup that the forth alpha is saved as it should be, do this before the fading starts
    /// </summary>
    public void InitForthAlpha()
    {
        forthAlpha = transform.Find("forth").GetComponent<SpriteRenderer>().color.a;
    }
}
