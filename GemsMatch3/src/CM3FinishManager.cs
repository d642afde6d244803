using UnityEngine;

/// <summary>
/// a manager to handle the finish animations & rating after a match, it's gameover etc.
/// </summary>
class CM3FinishManager : CDralaviaManagerBase
{
    /// <summary>
    /// updating?
    /// </summary>
    bool                    wait;
    /// <summary>
    /// the background tiles from the game board.
    /// </summary>
    CM3BackgroundTile[,]            backgroundTiles;
    /// <summary>
    /// the jewels which are currently falling.
    /// </summary>
    GameObject[,]           jewels;
    /// <summary>
    /// the falling speed.
    /// </summary>
    float                   fallSpeed = 0.0f;
    /// <summary>
    /// time until the tile start* falls to form the background again. (*we jump over a few tiles)
    /// </summary>
    float                   timeFalling = 0.0f;
    /// <summary>
    /// animation time remaining after your done with removing all matches and equipments are gone
    /// </summary>
    float                   currentWaitTime;
    /// <summary>
    /// true = jewels falling
    /// </summary>
    bool                    jewelsFalling;
    /// <summary>
    /// true = background tiles are fading
    /// </summary>
    bool                    needFadeBackground;

    /// <summary>
    /// the background GameObject at the end.
    /// </summary>
    CM3Background           background;
    /// <summary>
    /// the Text which is showed if you loose.
    /// </summary>
    GameObject              lostGO;
    /// <summary>
    /// the score board.
    /// </summary>
    GameObject              progressDisplayRoot;

    /// <summary>
    /// true = victory, false = game over 
    /// </summary>
    bool                    victory = false;

    // ****************************************

    /// <summary>
    /// Accessor for the CM3FinishManager instance in the CDralaviaMasterManager.
    /// </summary>
    public static CM3FinishManager Instance
    {
        get { return CDralaviaMasterManager.Instance.Get<CM3FinishManager>(); }
    }

    /// <summary>
    /// Getter for the background go.
    /// </summary>
    public CM3Background Background
    {
        get { return background; }
    }

    /// <summary>
    /// Getter for the progress display go.
    /// </summary>
    public GameObject ProgressDisplayRoot
    {
        get { return progressDisplayRoot; }
    }

    public bool Victory
    {
        get
        {
            return victory;
        }
    }

    public bool DoneWithFinishAnimation
    {
        get { return !needFadeBackground; }
    }

    protected override void OnAddManager()
    {
        // call super
        base.OnAddManager();

        // load instances
        background = new CM3Background();
        lostGO = GameObject.Find("ScenePrefab/TheBoard/GameObject/LostText");
        progressDisplayRoot = GameObject.Find("ScenePrefab/ProgressDisplay");

        // Reset needs background and lostGO, so it has to run after both are assigned.
        Reset();
    }

    /// <summary>
    /// "Destructor"
    /// </summary>
    public void Reset()
    {
        // reset variables
        wait = true;
        fallSpeed = 0.0f;
        jewelsFalling = true;
        needFadeBackground = true;
        background.SetVisible(false);
        lostGO.SetActive(false);
    }

    // ****************************************
    // handle after everything is done

    /// <summary>
    /// prepares the starting animations after your complete all jewelkit-tips.
    /// </summary>
    public void StartFinishAfterVictory()
    {
        // Clearing wait lets OnUpdateManager run the falling, fading and waiting phases in that
        // order.
        wait = false;

        // get jewels and background from gamecontroller & show screen
        backgroundTiles = CM3GameController.Instance.BackgroundTiles;
        jewels = CM3GameController.Instance.JewelBoard;
        background.SetVisible(true);


        // fallspeed etc.
        currentWaitTime = CM3Globals.timeToWaitAfterWin;
        // Restarting the column stagger clock makes column 0 fall at once and each next column
        // half a second later.
        timeFalling = 0.0f;

        // player won
        victory = true;
    }

    /// <summary>
    /// A state machine for the ending: jewels fall, then the background tiles fade out, then a wait
    /// that a click can skip, then the end screen starts once.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // called after addManager and before OnRemoveManager if manager is persistent at the moment
        if (wait) return;
        
        if (jewelsFalling)
        {
            bool _shouldStillFall = false;

            // The speed grows every frame the jewels fall, so the drop accelerates instead of
            // moving at a constant rate.
            AccelerateFallspeed(aTimeElapsed);
            // iterate over columns and count
            for (int col = CM3Globals.boardSize, i = 0; i < col; i++)
            {
                // columns start falling one after another
                if (timeFalling < 0.5f * i)
                    break;
                // fallen down jewels over the whole column
                for (int j = 0; j < CM3Globals.boardSize; j++)
                {
                    // Only columns whose delay has passed get here; the break above leaves later
                    // columns untouched for this frame.
                    GameObject _jewel = jewels[i, j];

                    if(_jewel != null)
                    {
                        Vector3 _pos = _jewel.transform.localPosition;

                        // fall down jewels
                        _pos.y += fallSpeed * aTimeElapsed;
                        _jewel.transform.localPosition = _pos;

                        // A jewel below 18 in local y keeps the phase going; once every started
                        // jewel is at or above 18 the fall ends. Columns that have not started yet
                        // are not checked.
                        if (!_shouldStillFall && _pos.y < 18.0f)
                            _shouldStillFall = true;
                    }
                }
            }
            timeFalling += aTimeElapsed;

            if (!_shouldStillFall)
            {
                // remove bg tiles
                jewelsFalling = false;
                // The fade is started on every tile, but only tile [0,0] is polled later, so all
                // tiles are assumed to fade at the same rate.
                for (int i = 0; i < jewels.GetLength(0); i++)
                    for (int j = 0; j < jewels.GetLength(1); j++)
                        backgroundTiles[i, j].FadeOut();
                // hide scoreboard
                progressDisplayRoot.SetActive(false);
            }
            return;
        }

        if(needFadeBackground)
        {
            // Stays in this phase until tile [0,0] has finished fading, which keeps
            // DoneWithFinishAnimation false until then.
            if (!backgroundTiles[0, 0].Fading)
                needFadeBackground = false;
            return;
        }

        // after falling
        if (currentWaitTime > 0.0f)
        {
            currentWaitTime -= aTimeElapsed;

            // a click skips the remaining wait
            if (Input.GetMouseButton(0))
                currentWaitTime = 0.0f;
        }
        else
        {
            // finish all
            // prevent to start more than once
            if (!CM3EndscreenManager.Instance.IsRunning)
            {
                // Only after a loss are the jewels moved to y 18 and the lost text and scoreboard
                // hidden; after a win the fall has already done this.
                if (!victory)
                {
                    // hide board
                    for (int i = 0; i < CM3Globals.boardSize; i++)
                    {
                        for (int j = 0; j < CM3Globals.boardSize; j++)
                        {
                            if (jewels[i, j] != null)
                            {
                                Vector3 _pos = jewels[i, j].transform.localPosition;
                                _pos.y = 18.0f;
                                jewels[i, j].transform.localPosition = _pos;
                            }
                        }
                    }
                    // hide all signs
                    lostGO.SetActive(false);
                    progressDisplayRoot.SetActive(false);
                }

                // Endscreen
                CM3EndscreenManager.Instance.Start();
            }
        }
    }

    protected override void OnLateUpdateManager()
    {
        // be nice and call super
        base.OnLateUpdateManager();
    }

    /// <summary>
    /// accelerate the falling speed of equipments/background tiles
    /// </summary>
    /// <param name="aTimeElapsed">time in seconds since the last frame</param>
    void AccelerateFallspeed(float aTimeElapsed)
    {
        // The speed grows linearly with time, so the distance fallen grows with the square of the
        // elapsed time.
        fallSpeed += aTimeElapsed * CM3Globals.fallSpeedAcceleration;
    }

    /// <summary>
    /// use this method if you loose and want to restart the game. this method does all the cleanup.
    /// </summary>
    public void PrepareRestartAfterLose()
    {
        // field and variables
        wait = false;
        // Clearing both flags skips the fall and fade phases, so a loss goes straight to the timed
        // wait and then the end screen.
        jewelsFalling = false;
        needFadeBackground = false;
        lostGO.SetActive(true);
        currentWaitTime = CM3Globals.timeToWaitAfterLose;

        victory = false;

        // Only the jewels are fetched; the loss path never reads backgroundTiles.
        jewels = CM3GameController.Instance.JewelBoard;
    }
}
