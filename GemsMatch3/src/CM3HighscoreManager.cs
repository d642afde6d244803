using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// handles everything which has something to do with highscore.
/// </summary>
class CM3HighscoreManager : CDralaviaManagerBase
{
    /// <summary>
    /// saves the highscores per level.
    /// </summary>
    Dictionary<int, List<CM3Highscore>> highscoreRanking;
    /// <summary>
    /// the gameobject which contains the highscores.
    /// </summary>
    GameObject highscoreRoot;
    /// <summary>
    /// a transform which holds an array of gameobjects and display the highscores beneath each other.
    /// </summary>
    Transform highscoreList;
    /// <summary>
    /// displays the list of the highscore list which is currently enabled.
    /// </summary>
    TextMesh highscoreHeaderTextMesh;

    /// <summary>
    /// this vector defines the distance between each item in the highscore list.
    /// </summary>
    Vector3 highscoreListDistance = new Vector3(0, -6.6f, 0);

    /// <summary>
    /// get the instance.
    /// </summary>
    public static CM3HighscoreManager Instance
    {
        get { return CDralaviaMasterManager.Instance.Get<CM3HighscoreManager>(); }
    }

    protected override void OnAddManager()
    {
        // call super
        base.OnAddManager();

        // init vars
        highscoreRanking = new Dictionary<int, List<CM3Highscore>>();
        highscoreRoot = GameObject.Find("ScenePrefab/TheBoard/GameObject/HighscoreList");

        // FindChild is the older Unity name for Transform.Find.
        highscoreList = highscoreRoot.transform.FindChild("List");
        highscoreHeaderTextMesh = highscoreRoot.transform.FindChild("Header").GetComponent<TextMesh>();

        // load all existing highscores
        for (int i = 30; i <= 180; i += 30)
        {
            highscoreRanking[i] = new List<CM3Highscore>();

            for (int j = 0; j < 5; j++)
            {
                // Loading stops at the first missing slot, so the saved entries must be contiguous
                // from 0.
                if (!PlayerPrefs.HasKey(i + "HSName" + j))
                    break;
                var _name = PlayerPrefs.GetString(i + "HSName" + j);
                var _points = PlayerPrefs.GetInt(i + "HSPoints" + j);

                // Loading passes false so no entries are built while the display is still hidden.
                AddHighscore(i, new CM3Highscore(_name, _points), false);
            }
        }
        highscoreRoot.SetActive(false);

        LogRanking();
    }

    /// <summary>
    /// updates the highscore list.
    /// </summary>
    /// <param name="list">the list to display</param>
    public void UpdateHighscoreList(int list)
    {

        highscoreHeaderTextMesh.text = "Bestenliste - " + list;

        // rename highscorelist if we have enough items, else generate
        int i;
        for(i = 0; i < highscoreRanking[list].Count; i++)
        {
            // create items if we need too
            if (highscoreList.childCount <= i)
            {
                var go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/HighscoreEntry"));
                go.transform.parent = highscoreList;
                go.transform.localPosition = new Vector3(0, i * highscoreListDistance.y);
                // we seems to have a parent scale which changes the local scale of ourself
                // so we just reset it
                go.transform.localScale = Vector3.one;
            }
            
            // rename it
            highscoreList.GetChild(i).GetComponent<TextMesh>().text = i + 1 + ". " +
                highscoreRanking[list][i].Name + " - " + highscoreRanking[list][i].Points;

            // just to be sure
            highscoreList.GetChild(i).gameObject.SetActive(true);
        }

        // disable gameobjects until highscorelist is fully reloaded (if they were active previously, this may be true...)
        if (highscoreRanking[list].Count < highscoreList.childCount)
        {
            // Extra entries that are left over from a longer list are hidden rather than
            // destroyed, so they can be reused.
            for (int j = highscoreRanking[list].Count; j < highscoreList.childCount; j++)
            {
                highscoreList.transform.GetChild(j).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// adds a new highscore and updates the visible table.
    /// </summary>
    /// <param name="list">list of the new highscore</param>
    /// <param name="highscore">the new highscore</param>
    public bool AddHighscore(int list, CM3Highscore highscore)
    {
        return AddHighscore(list, highscore, true);
    }

    bool AddHighscore(int list, CM3Highscore highscore, bool updateGO)
    {
        highscoreRanking[list].Add(highscore);
        // CompareTo sorts by points in descending order, so index 0 is the best score.
        highscoreRanking[list].Sort();

        // remove first 'worst' to fit on display
        bool _isAdded = true;
        if (highscoreRanking[list].Count > 5)
        {
            // Reference equality: true when the new entry sorted into sixth place, meaning it did
            // not make the top five.
            if (highscoreRanking[list][5] == highscore)
                _isAdded = false;
            // highscoreRanking.Count is the number of lists in the dictionary, not the length of
            // this list.
            highscoreRanking[list].RemoveAt(highscoreRanking.Count - 1);
        }
        
        // display
        if(updateGO)
            UpdateHighscoreList(list);

        return _isAdded;
    }

    /// <summary>
    /// asks if the points are a highscore for the list.
    /// </summary>
    /// <param name="list">the list it should be inside, also defines amount of moves the player had to have to achive this list</param>
    /// <param name="points">amount of points the player has.</param>
    /// <returns>true = is a highscore</returns>
    public bool IsHighscore(int list, int points)
    {
        // The list is sorted best first, so the last entry is the lowest score; a tie with it does
        // not count as a highscore.
        return highscoreRanking[list].Count < 5 ||
            highscoreRanking[list][highscoreRanking[list].Count - 1].Points < points;
    }

    /// <summary>
    /// returns the highscore ranking for a given list(array should have 5 entries).
    /// </summary>
    /// <param name="list">the hightscore number</param>
    /// <returns>array of length 5 or smaller</returns>
    public List<CM3Highscore> GetHighscoreRanking(int list)
    {
        return highscoreRanking[list];
    }

    protected override void OnRemoveManager()
    {
        // call super
        base.OnRemoveManager();

        SaveHighscore();
    }

    private void SaveHighscore()
    {
        // saves all lists
        for(int i = 30; i <= 180; i+=30)
        {
            // Only existing entries are written; keys from a longer earlier save stay in
            // PlayerPrefs.
            for(int j = 0; j < highscoreRanking[i].Count; j++)
            {
                PlayerPrefs.SetString(i + "HSName" + j, highscoreRanking[i][j].Name);
                PlayerPrefs.SetInt(i + "HSPoints" + j, highscoreRanking[i][j].Points);
            }
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Logs all score rankings.
    /// </summary>
    public void LogRanking()
    {
        for (int i = 30; i <= 180; i += 30)
        {
            string text = "Ranking " + i + ": ";
            foreach (CM3Highscore item in highscoreRanking[i])
            {
                text += item.ToString() + " ; ";
            }

            CDralaviaDebug.Log(text);
        }
    }

    /// <summary>
    /// shows the highscoreList if a entry is found.
    /// </summary>
    public void ShowHighscore()
    {
        highscoreRoot.SetActive(true);
        UpdateHighscoreList(CM3Globals.playTime);
    }

    /// <summary>
    /// prepares for the next play
    /// </summary>
    public void Reset()
    {
        highscoreRoot.SetActive(false);
    }
}
