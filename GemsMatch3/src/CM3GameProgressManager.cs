using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// stores all information important for statistics like jewels, equipment, tips etc..
/// during playtime.
/// <para>
/// The point counter counts the points and displays them (if set).
/// </para>
/// </summary>
class CM3GameProgressManager : CDralaviaManagerBase
{
    /// <summary>
    /// Accessor for the CM3GameProgressManager instance in the CDralaviaMasterManager.
    /// </summary>
    public static CM3GameProgressManager Instance
    {
        get { return CDralaviaMasterManager.Instance.Get<CM3GameProgressManager>(); }
    }

    /// <summary>
    /// counts all forms of a combo (colors, and or jeweltip)
    /// </summary>
    public class CM3ComboStatistics {

        /// <summary>
        /// points from this combo
        /// </summary>
        int points;

        /// <summary>
        /// all equipment (4xbutterfly and cookie<=>combo 3)
        /// </summary>
        public int[] comboEquipment;


        TextMesh pointsText;
        TextMesh comboSumText;
        /// <summary>
        /// references to the counter
        /// </summary>
        TextMesh[]      equipmentAmounts;

        /// <summary>
        /// pool but per lane
        /// </summary>
        List<CM3ObjectPool<GameObject>> pools;

        public int Points
        {
            get
            {
                return points;
            }
            set
            {
                points = value;
                // The implicit bool of a Unity object is false when it is null or destroyed, so
                // setting points without a text mesh is allowed.
                if(pointsText)
                    pointsText.text = points.ToString();
            }
        }

        /// <summary>
        /// creates a combo statistic and fills the textmeshes from the variables
        /// </summary>
        /// <param name="amountComboEquipment">number of equipment for a combo</param>
        /// <param name="parent">parent, where you can find the textmesh for the amounts.</param>
        public CM3ComboStatistics(int amountComboEquipment, Transform parent)
        {
            comboEquipment = new int[amountComboEquipment];

            comboSumText = parent.FindChild("NumberText").GetComponent<TextMesh>();
            pointsText = parent.FindChild("PointsText").GetComponent<TextMesh>();

            // get all textmeshes
            equipmentAmounts = new TextMesh[amountComboEquipment];
            // Children without "Text" in their name must start with a digit from 1 to N that gives
            // their slot; any other name throws or leaves a slot null.
            foreach (Transform t in parent)
            {
                if (!t.name.Contains("Text"))
                    equipmentAmounts[int.Parse(t.name.Substring(0, 1)) - 1] = t.GetComponentInChildren<TextMesh>();
            }

            // initialise pools
            InitPools(amountComboEquipment);
        }

        /// <summary>
        /// instantiates the pools
        /// </summary>
        /// <param name="amountComboEquipment"></param>
        private void InitPools(int amountComboEquipment)
        {
            pools = new List<CM3ObjectPool<GameObject>>();
            for (int i = 0; i < amountComboEquipment; i++)
            {
                var _pool = new CM3ObjectPool<GameObject>(new CM3EquipmentspawnGenerator(
                    this.equipmentAmounts[i].transform.parent.gameObject));
                _pool.returner = new CM3EquipmentspawnReturner();

                pools.Add(_pool);
            }
        }

        /// <summary>
        /// updates all texttexts and removes old gameobject :)
        /// </summary>
        public void RefreshEquipmentTexts()
        {
            int _sum = 0;
            for (int i = 0; i < comboEquipment.Length; i++)
            {
                _sum += comboEquipment[i];
                equipmentAmounts[i].text = comboEquipment[i].ToString();
            }
            if (comboSumText)
                comboSumText.text = _sum.ToString();
        }

        /// <summary>
        /// "Destructor": resets all values.
        /// </summary>
        public void Reset()
        {
            this.Points = 0;

            for(int i = 0; i < pools.Count; i ++)
                pools[i].ReturnAll();

            for (int i = 0; i < comboEquipment.Length; i++)
                comboEquipment[i] = 0;

            RefreshEquipmentTexts();
        }

        /// <summary>
        /// spawns a new gameobject from the pool(s)
        /// </summary>
        /// <returns></returns>
        public GameObject GetRandomEquipmentSpawn()
        {
            // spawn item
            int _random = UnityEngine.Random.Range(0, equipmentAmounts.Length);
            GameObject _go = pools[_random].ActiveObject();
            _go.SetActive(true);
            // The pool is set on every fetch so that ReturnToPool goes back to the lane the object
            // came from.
            _go.GetComponent<CM3EquipmentSpawn>().pool = pools[_random];

            return _go;
        }

        /// <summary>
        /// increase the given equipment
        /// </summary>
        /// <param name="number"></param>
        public void IncreaseEquipment(int number)
        {
            // number is 1-based and must lie between 1 and comboEquipment.Length.
            comboEquipment[number - 1]++;
            RefreshEquipmentTexts();
        }
    }

    /// <summary>
    /// remaining time
    /// </summary>

    float timeLeft;

    /// <summary>
    /// bool value if the timer should stop
    /// </summary>
    bool stopTimer = false;

    CM3ComboStatistics[] comboStatistics;

    TextMesh timerText;

    public CM3ComboStatistics[] ComboStatistics
    {
        get
        {
            return comboStatistics;
        }
    }

    public bool StopTimer
    {
        get
        {
            return stopTimer;
        }
        set
        {
            stopTimer = value;

            // remove sfx if this was the last match
            if (stopTimer && CAudioManager.Instance.IsPlaying("sfx_m3_jeweled_timer"))
                CAudioManager.Instance.Stop("sfx_m3_jeweled_timer");
        }
    }

    /// <summary>
    /// gets the remaining time in whole seconds
    /// </summary>
    public int TimeLeft
    {
        get
        {
            // "0." rounds to a whole number, so 2.6 gives 3.
            return int.Parse(timeLeft.ToString("0."));
        }
    }

    bool finished;
    /// <summary>
    /// is the level finished (because time is up)
    /// </summary>
    public bool Finished
    {
        get
        {
            return finished;
        }
        set
        {
            // Only setting this to true starts the win sequence; setting false just clears the
            // flag.
            finished = value;

            if (finished)
            {
                CAudioManager.Instance.Play("sfx_m3_jeweled_match_won");
                // stop game
                CM3GameController.Instance.isActive = false;
                CM3GameController.Instance.DeactivateTip();
                CM3FinishManager.Instance.StartFinishAfterVictory();
            }
        }
    }

    public CM3ComboStatistics Combo3Statistic
    {
        get { return comboStatistics[0]; }
    }

    public CM3ComboStatistics Combo4Statistic
    {
        get { return comboStatistics[1]; }
    }

    public CM3ComboStatistics Combo5Statistic
    {
        get { return comboStatistics[2]; }
    }

    protected override void OnAddManager()
    {
        // call super
        base.OnAddManager();

        // Three lanes with 5, 4 and 1 items for combos 3, 4 and 5, matching the indices in
        // IncreaseEquipment.
        this.comboStatistics = new CM3ComboStatistics[3];
        comboStatistics[0] = new CM3ComboStatistics(5, GameObject.Find("ScenePrefab/ProgressDisplay/3Combo").transform);
        comboStatistics[1] = new CM3ComboStatistics(4, GameObject.Find("ScenePrefab/ProgressDisplay/4Combo").transform);
        comboStatistics[2] = new CM3ComboStatistics(1, GameObject.Find("ScenePrefab/ProgressDisplay/5Combo").transform);

        timerText = GameObject.Find("ScenePrefab").transform.FindChild("ProgressDisplay").FindChild("Time").GetComponent<TextMesh>();
        // Reset goes through the StopTimer and Finished setters; the field is then written
        // directly so that no sound is stopped.
        this.Reset();
        // prevent first-playangst, else the Progressdisplay will be active while the score is counting down
        stopTimer = true;

        
    }

    // ****************************************

    public void Reset()
    {
        // reset all variables
        this.StopTimer = false;
        this.timeLeft = CM3Globals.playTime;
        
        for (int i = 0; i < comboStatistics.Length; i++)
            comboStatistics[i].Reset();

        this.Finished = false;
    }

    /// <summary>
    /// Increases the given combo for after a match
    /// </summary>
    /// <param name="comboNumber"></param>
    public void IncreaseEquipment(int comboNumber, int equipmentNumber, int numberJewelsConnected)
    {
        // Combo 3 scores 50, combo 4 scores 75, combo 5 scores 20 per connected jewel (6 jewels
        // give 120); other combos are ignored.
        switch (comboNumber)
        {
            case 3:
                this.comboStatistics[0].IncreaseEquipment(equipmentNumber);
                this.comboStatistics[0].Points += 50;
                break;
            case 4:
                this.comboStatistics[1].IncreaseEquipment(equipmentNumber);
                this.comboStatistics[1].Points += 75;
                break;
            case 5:
                this.comboStatistics[2].IncreaseEquipment(equipmentNumber);
                this.comboStatistics[2].Points += numberJewelsConnected * 20;
                break;
            default:
                break;
        }
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // be nice and call super
        base.OnUpdateManager(aTimeElapsed);

        // finished means game is finished and you shouldn't count down score or anything
        if (finished) return;
        
        // stop = prevent timer to change sth
        if (stopTimer) return;


        // countdown timer
        timeLeft -= aTimeElapsed;
        
        // play timer sound during the last seconds
        if (timeLeft < 3.0f && !CAudioManager.Instance.IsPlaying("sfx_m3_jeweled_timer"))
        {
            CAudioManager.Instance.Play("sfx_m3_jeweled_timer");
        }

        // The time-up path writes the field and not the property, so it runs the loss sequence
        // instead of the victory one.
        if (timeLeft < 0.0f)
        {
            CAudioManager.Instance.Play("sfx_m3_jeweled_timeup");
            finished = true;
            timeLeft = 0.0f;
            // stop game
            CM3GameController.Instance.isActive = false;
            CM3GameController.Instance.DeactivateTip();
            CM3FinishManager.Instance.PrepareRestartAfterLose();
        }

        // The display is not refreshed while the timer is stopped or finished.
        timerText.text = timeLeft.ToString("0.");
    }
}
