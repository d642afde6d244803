/*
 * Plays the game end to end through the Play helpers. Each test boots the host afresh, usually
 * closes the introduction, then drives the scene with clicks, drags, UI commands and waits. It
 * then checks scene objects, the jewel board, playing sounds and saved files. Boot sets
 * Host.RealTime to false, and the tests time their checks by the seconds they wait, measured
 * against values such as the 120-second round and the 5-second hint delay.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.Start.Play;

namespace Game.Tests.Start
{
    /// <summary>The game jobs, each run from the host's start (level 0, then level 1).</summary>
    public class StartTests
    {
        const string Menu = "ScenePrefab/Menu/";
        const string Options = "ScenePrefab/TheBoard/GameObject/Options/";

        [Fact]
        public void StartLoadsDataRegistersManagersDealsBoardAndShowsIntroduction()
        {
            Boot();
            // The 5 comes from the Globals.xml that Boot copies in; the hint test waits 5.5
            // seconds against it.
            Assert.Equal(5f, CStaticDataManager.Instance.GetFloat("hintDelay"));
            string[] names = CDralaviaMasterManager.Instance.Managers.Select(m => m.Name).ToArray();
            Assert.Superset(new[] { "InputManager", "AudioManager", "FinishManager", "OptionManager", "GameController",
                "ProgressManager", "EndscreenManager", "HighscoreManager" }.ToHashSet(), names.ToHashSet());
            // The dealt board holds no ready line of three, yet it leaves at least one move.
            Assert.Equal(0, Board.CountMatch3());
            Assert.True(Board.HowManyMovesLeft() > 0);
            Assert.True(Playing("msc_m3_jeweled"));
            Assert.NotNull(Obj("Introduction"));
            Wait(1);
            // The clock still reads 120 after a second with the introduction open, because it runs
            // only once the introduction is closed.
            Assert.Equal("120", Text("ScenePrefab/ProgressDisplay/Time"));

            Run("ui Close");
            Wait(1.6f);
            Assert.Null(Obj("Introduction"));
            // 120 less 1.6 seconds is 118.4, which is shown as 118.
            Assert.Equal("118", Text("ScenePrefab/ProgressDisplay/Time"));
        }

        [Fact]
        public void SwapWithoutMatchSwapsBackAndDiagonalDoesNothing()
        {
            Started();
            int[] s = FindSwap(false);
            string a = At(s[0], s[1]), b = At(s[2], s[3]);
            // Drag presses on the first cell, moves twice onto the second cell and releases there.
            Drag(s[0], s[1], s[2], s[3]);
            Wait(0.2f);
            Assert.True(Playing("sfx_m3_jeweled_switchwrong"));
            Wait(0.3f);
            // By 0.5 seconds the two jewels are back in their cells, and the local position equals
            // the cell indices, one unit per cell.
            Assert.Equal(a, At(s[0], s[1]));
            Assert.Equal(b, At(s[2], s[3]));
            Assert.Equal(new Vector3(s[0], s[1], 0), Board.JewelBoard[s[0], s[1]].transform.localPosition);

            GameObject corner = Board.JewelBoard[3, 3];
            Drag(3, 3, 4, 4);
            Wait(0.5f);
            Assert.Same(corner, Board.JewelBoard[3, 3]);
            Assert.False(Playing("sfx_m3_jeweled_switchwrong"));
        }

        [Fact]
        public void MatchRemovesLineLightsTilesScoresAndRefills()
        {
            Started();
            GameObject spawns = Obj("EquipmentSpawn");
            // Scaling the spawn parent to 1.5 lets the later size check prove that landed
            // equipment takes the scoreboard item's size instead of keeping its own.
            spawns.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            int[] s = FindSwap(true);
            Drag(s[0], s[1], s[2], s[3]);
            Wait(0.3f);
            Assert.True(Playing("sfx_m3_jeweled_switch"));
            Assert.True(Playing("sfx_m3_jeweled_dissolve"));
            Assert.True(Playing("sfx_m3_jeweled_vox_protect") || Playing("sfx_m3_jeweled_vox_technical") || Playing("sfx_m3_jeweled_vox_substitutes"));
            Assert.Contains(Board.BackgroundTiles.Cast<CM3BackgroundTile>(), t => t.IsFadedInOrFadingIn());
            Wait(4);
            // Points are summed over the three combo counters, so a line of any length passes.
            int points = new[] { "3Combo", "4Combo", "5Combo" }.Sum(c => int.Parse(Text("ScenePrefab/ProgressDisplay/" + c + "/PointsText")));
            Assert.True(points >= 50);
            // landed equipment has the size of the scoreboard item it flew to
            float size = Obj("ScenePrefab/ProgressDisplay/3Combo/1Ring").transform.lossyScale.x;
            CM3EquipmentSpawn[] landed = spawns.GetComponentsInChildren<CM3EquipmentSpawn>(true).Where(e => !e.gameObject.activeSelf).ToArray();
            Assert.NotEmpty(landed);
            Assert.All(landed, e => Assert.Equal(size, e.transform.lossyScale.x, 3));
            Assert.DoesNotContain(Board.JewelBoard.Cast<GameObject>(), j => j == null);
            Assert.Equal(0, Board.CountMatch3());
        }

        [Fact]
        public void JewelFallingTwoRowsLandsExactlyOnItsCell()
        {
            Started();
            GameObject jewel = Board.JewelBoard[0, 1];
            // The jewel of cell (0, 1) is put one row below the board and moved up two rows, so it
            // must stop at exactly y 1.
            jewel.transform.localPosition = new Vector3(0, -1, 0);
            jewel.GetComponent<CM3Jewel>().Move(CM3Globals.direction_up, 2);
            Wait(1);
            Assert.Equal(1f, jewel.transform.localPosition.y);
            Assert.Equal(0, Board.CurrentlyMovingJewels);
        }

        [Fact]
        public void HintShowsAfterIdleAndNoMoveBoardIsDealtAnew()
        {
            Started();
            Wait(5.5f);
            // Some jewel must have its Alpha flag on after 5.5 idle seconds.
            Assert.Contains(Board.JewelBoard.Cast<GameObject>(), j => j.GetComponent<CM3Jewel>().Alpha);

            GameObject[,] old = (GameObject[,])Board.JewelBoard.Clone();
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    old[x, y].name = "jewel" + (x + 2 * y) % 5;
            Assert.Equal(0, Board.HowManyMovesLeft());
            Board.CheckForCascades();
            Wait(2);
            // Calling CheckForCascades on the dead board deals a new one, and none of the old
            // jewel objects remain.
            Assert.DoesNotContain(Board.JewelBoard.Cast<GameObject>(), j => old.Cast<GameObject>().Contains(j));
            Assert.True(Board.HowManyMovesLeft() > 0);
            Assert.Equal(0, Board.CountMatch3());
        }

        [Fact]
        public void TimerPlaysLastSecondsSoundThenLossAndEndScreen()
        {
            Boot();
            // Set before the introduction closes, so the round runs for 5 seconds.
            CM3Globals.playTime = 5;
            Run("ui Close");
            Wait(2.3f);
            // 2.3 seconds in, with 2.7 left, the last-seconds sound is already playing but the
            // loss is not yet shown.
            Assert.True(Playing("sfx_m3_jeweled_timer"));
            Assert.Null(Obj("LostText"));
            Wait(3);
            Assert.True(Playing("sfx_m3_jeweled_timeup"));
            Assert.NotNull(Obj("LostText"));
            Assert.False(Board.isActive);
            Wait(1.6f);
            Assert.Null(Obj("LostText"));
            Assert.NotNull(Obj("Endscreen"));
        }

        [Fact]
        public void AllTilesLitWinsJewelsFallTilesFadeEndScreenStarts()
        {
            Started();
            // a tile made and set up as InitForthAlpha says, in a program that has saved no alpha yet
            typeof(CM3BackgroundTile).GetField("forthAlpha", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, float.NaN);
            CM3BackgroundTile tile = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Items/Background"))).GetComponent<CM3BackgroundTile>();
            tile.InitForthAlpha();
            tile.FadeIn();
            // Lighting every board tile wins the round, and the board goes inactive within 2.5
            // seconds.
            foreach (CM3BackgroundTile t in Board.BackgroundTiles) t.FadeIn();
            Wait(2.5f);
            Assert.False(Board.isActive);
            Assert.Equal(0.5f, tile.transform.Find("forth").GetComponent<SpriteRenderer>().color.a);
            Assert.True(Obj("ScenePrefab/TheBoard/GameObject/Background").GetComponent<MeshRenderer>().enabled);
            // Twelve seconds later the progress display is gone, the jewel at (7, 0) sits at local
            // y 18 or above and the tiles have faded.
            Wait(12);
            Assert.Null(Obj("ScenePrefab/ProgressDisplay"));
            Assert.True(Board.JewelBoard[7, 0].transform.localPosition.y >= 18);
            Assert.False(Board.BackgroundTiles[0, 0].IsFadedIn());
            Run("click 0 0", "wait 0.2");
            Assert.NotNull(Obj("Endscreen"));
        }

        [Fact]
        public void EndScreenTalliesTakesTypedNameAndKeepsHighscoreAcrossRuns()
        {
            Boot();
            CM3Globals.playTime = 30;
            // Playing out the 30-second round without a move for 32 seconds brings up the end
            // screen.
            Run("ui Close", "wait 32");
            Assert.NotNull(Obj("Endscreen"));
            // The sum line is not there yet; the five clicks below step the tally until it is.
            Assert.Null(Obj("Endscreen/SumText"));
            Run("click 0 0", "click 0 0", "click 0 0", "click 0 0", "click 0 0", "wait 0.1");
            Assert.Equal("0 Sek. = 0 Punkte", Text("Endscreen/Time"));
            Assert.Equal("0 Punkte", Text("Endscreen/SumText"));
            Assert.StartsWith("Name", Text("EnterHighScore"));
            // Four backspaces erase the preset Name, and the nine typed letters are cut to the
            // first eight.
            Run("type \\b\\b\\b\\bAnnaMariaX", "wait 0.1");
            Assert.StartsWith("AnnaMari", Text("EnterHighScore"));
            // Return stores the entry and closes the name field, leaving Continue on screen.
            Run("key Return", "wait 1.2");
            Assert.Null(Obj("HighScore"));
            Assert.NotNull(Obj("Endscreen/Continue"));
            Press(Menu + "HighscoreButton");
            Assert.Equal("1. AnnaMari - 0", Obj("HighscoreList/List").transform.GetChild(0).GetComponent<TextMesh>().text);

            // After a second boot that keeps saves, the entry still ranks first for the 30-second
            // play time.
            Boot(keepSaves: true);
            CM3Highscore best = CM3HighscoreManager.Instance.GetHighscoreRanking(30)[0];
            Assert.Equal("AnnaMari", best.Name);
            CM3Globals.playTime = 30;
            Press(Menu + "HighscoreButton");
            Assert.Equal("1. AnnaMari - 0", Obj("HighscoreList/List").transform.GetChild(0).GetComponent<TextMesh>().text);
        }

        [Fact]
        public void ButtonsRestartShowHighscoreOptionsQuitAndIntroduction()
        {
            Started();
            Press(Menu + "OptionsButton");
            Assert.NotNull(Obj(Options + "Music"));
            // Opening the options pushes the board up: cell (0, 0) sits at local y 30 and returns
            // to 0 when the options close.
            Assert.Equal(30, (int)Board.JewelBoard[0, 0].transform.localPosition.y);
            Press(Menu + "OptionsButton");
            Assert.Null(Obj("ScenePrefab/TheBoard/GameObject/Options"));
            Assert.Equal(new Vector3(0, 0, 0), Board.JewelBoard[0, 0].transform.localPosition);

            Press(Menu + "HighscoreButton");
            Assert.NotNull(Obj("HighscoreList"));
            Press(Menu + "RestartButton");
            Assert.Null(Obj("HighscoreList"));
            Assert.True(Board.isActive);

            Press(Menu + "IntroductionButton");
            Assert.NotNull(Obj("Introduction"));
            Assert.False(Board.isActive);
            Press("Introduction/Close");
            Assert.Null(Obj("Introduction"));
            Assert.True(Board.isActive);

            Press(Menu + "QuitButton");
            Assert.NotNull(Obj("QuitAccept"));
            // Deny closes the quit question; Accept, after a second press of the button, asks the
            // engine host to quit.
            Run("ui Deny");
            Assert.Null(Obj("QuitAccept"));
            Press(Menu + "QuitButton");
            Run("ui Accept");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void InGameOptionButtonsToggleMuteAndSelectPlayTime()
        {
            Started();
            Press(Menu + "OptionsButton");
            Press(Options + "Music");
            Assert.True(CAudioManager.Instance.GetCategoryMute(AudioCategory.Music));
            // Muting music dims its label to alpha 90/255, hides its mark and writes
            // MUSICMUTE=True to settings.ini in the current directory that Boot set.
            Assert.Equal(90f / 255f, Obj(Options + "Music").GetComponent<TextMesh>().color.a, 3);
            Assert.Null(Obj(Options + "Music/Mark"));
            Assert.Contains("MUSICMUTE=True", File.ReadAllLines("settings.ini"));
            Press(Options + "Music");
            Assert.False(CAudioManager.Instance.GetCategoryMute(AudioCategory.Music));

            Assert.NotNull(Obj(Options + "Playtime/120/Mark"));
            // Choosing 60 sets the play time and moves the mark from 120 to 60; after the options
            // close, the clock shows 60.
            Press(Options + "Playtime/60");
            Assert.Equal(60, CM3Globals.playTime);
            Assert.NotNull(Obj(Options + "Playtime/60/Mark"));
            Assert.Null(Obj(Options + "Playtime/120/Mark"));
            Press(Menu + "OptionsButton");
            Wait(0.2f);
            Assert.Equal("60", Text("ScenePrefab/ProgressDisplay/Time"));
        }

        [Fact]
        public void LayoutFollowsAspect()
        {
            Boot();
            float aspect = 4f / 3f;
            Assert.Equal(-5.083732f * aspect + 1.200059f, Obj("ScenePrefab/Background/Logo").transform.localPosition.x, 3);
            Assert.Equal(2.531301f * aspect + 2.780941f, Obj("ScenePrefab/ProgressDisplay").transform.localPosition.x, 3);
            Assert.Equal(0.8f, Obj("ScenePrefab/TheBoard").transform.localScale.x, 3);

            Boot(width: 768, height: 1024);
            // In portrait 768 by 1024 the camera shows 9 units above and below the centre, cells
            // are 0.9 apart and the board is centred at x 0, y 3.5.
            Assert.Equal(9f, Camera.main.orthographicSize);
            Vector3 first = Board.JewelBoard[0, 0].transform.position, last = Board.JewelBoard[7, 7].transform.position;
            Assert.Equal(0.9f, Board.JewelBoard[1, 0].transform.position.x - first.x, 3);
            Assert.Equal(3.5f, (first.y + last.y) / 2, 3);  // TheBoard's centre
            Assert.Equal(0f, (first.x + last.x) / 2, 3);
            Assert.Equal(0, Board.CountMatch3());
        }
    }
}
