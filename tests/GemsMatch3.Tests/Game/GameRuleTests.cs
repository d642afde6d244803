/*
 * Runs the pool, highscore and INI rules directly on CM3ObjectPool, CM3HighscoreManager and the
 * parser nested in CM3OptionManager, with no scene. Private members are reached by reflection: the
 * highscoreRanking field, the AddHighscore method and the IniParser type. Each test builds its own
 * objects. The INI test works on a uniquely named temporary file and deletes it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

// Rules of the game's own classes that run without the scene.
public class GameRuleTests
{
    /// <summary>
    /// Pooled object whose Id tells which instance the pool handed out.
    /// </summary>
    class Item { public int Id; }

    /// <summary>
    /// Numbers each generated item 1, 2, 3 and so on, so a reused item can be told from a new one.
    /// </summary>
    class CountingGenerator : Generator<Item>
    {
        /// <summary>
        /// Pre-increment in GenerateObject makes the first Id 1, not 0.
        /// </summary>
        int next;
        public override Item GenerateObject() { return new Item { Id = ++next }; }
    }

    /// <summary>
    /// Keeps the Id of every object passed to OnReturn, in call order, including repeats of a
    /// reused object.
    /// </summary>
    class RecordingReturner : Returner<Item>
    {
        public List<int> Returned = new List<int>();
        public override void OnReturn(Item obj) { Returned.Add(obj.Id); }
    }

    [Fact]
    public void ObjectPoolReusesFromFrontReturnsToBackAndReturnAllEmptiesActive()
    {
        CM3ObjectPool<Item> pool = new CM3ObjectPool<Item>(new CountingGenerator());
        RecordingReturner returner = new RecordingReturner();
        pool.returner = returner;
        // Fresh pool, so a, b and c are generated with Ids 1, 2 and 3.
        Item a = pool.ActiveObject(), b = pool.ActiveObject(), c = pool.ActiveObject();
        // b goes back before a, which sets the reuse order checked below.
        pool.ReturnObject(b);
        pool.ReturnObject(a);
        // b went back first, so it is reused first; then a; then a new one is generated.
        Assert.Equal(new[] { 2, 1, 4 }, new[] { pool.ActiveObject().Id, pool.ActiveObject().Id, pool.ActiveObject().Id });

        // Four distinct objects now exist (Ids 1 to 4), and all of them are active.
        pool.ReturnAll();
        Assert.Equal(0, pool.ActiveCount);
        Assert.Equal(4, pool.InactiveCount);
        // ReturnAll hands the active objects back in their activation order: c, b, a, 4.
        Assert.Equal(new[] { 2, 1, 3, 2, 1, 4 }, returner.Returned.ToArray());
        // c was the first object ReturnAll handed back, so it is the first reused.
        Assert.Same(c, pool.ActiveObject());
    }

    [Fact]
    public void HighscoresSortBestFirstAndOnlyTheTopFiveStay()
    {
        CM3HighscoreManager manager = new CM3HighscoreManager();
        // Empty lists for the keys 30 to 180 in steps of 30, six in all; only key 60 is used
        // below.
        Dictionary<int, List<CM3Highscore>> ranking = new Dictionary<int, List<CM3Highscore>>();
        for (int i = 30; i <= 180; i += 30)
            ranking[i] = new List<CM3Highscore>();
        // Injects the prepared table in place of the manager's own, so every entry comes from this
        // test.
        typeof(CM3HighscoreManager).GetField("highscoreRanking", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, ranking);
        MethodInfo add = typeof(CM3HighscoreManager).GetMethod("AddHighscore", BindingFlags.NonPublic | BindingFlags.Instance);

        // Five scores fill the table for key 60, and each one is accepted.
        foreach (int p in new[] { 300, 900, 100, 500, 700 })
            Assert.True((bool)add.Invoke(manager, new object[] { 60, new CM3Highscore("P" + p, p), false }));
        // With five entries held, 50 is below the lowest (100) and is refused.
        Assert.False((bool)add.Invoke(manager, new object[] { 60, new CM3Highscore("low", 50), false }));
        // A score equal to the current fifth place, 100, does not count as a highscore.
        Assert.False(manager.IsHighscore(60, 100));
        // 600 beats 100, so it enters and P100 drops out, keeping five entries.
        Assert.True((bool)add.Invoke(manager, new object[] { 60, new CM3Highscore("new", 600), false }));

        List<string> names = new List<string>();
        foreach (CM3Highscore h in manager.GetHighscoreRanking(60))
            names.Add(h.Name);
        // Best first: 900, 700, 600, 500, 300.
        Assert.Equal(new[] { "P900", "P700", "new", "P500", "P300" }, names.ToArray());
    }

    [Fact]
    public void IniParserReadsKeysCaseInsensitivelyAndSavesWhatItReadsBack()
    {
        // The parser is a private nested type, so it is created and called through reflection.
        Type parserType = typeof(CM3OptionManager).GetNestedType("IniParser", BindingFlags.NonPublic);
        string path = Path.Combine(Path.GetTempPath(), "game_ini_test_" + Guid.NewGuid().ToString("N") + ".ini");
        // The file holds a key=value pair, a bare line with no '=', and a value that itself
        // contains '='.
        File.WriteAllText(path, "[Settings]\r\nMusicMute=true\r\nbare\r\nlastBackground=a=b\r\n");
        try
        {
            object ini = Activator.CreateInstance(parserType, new object[] { path });
            Func<object, string, string> get = delegate(object p, string key)
            {
                // Section "settings" is asked for in lower case, while the file says [Settings].
                return (string)parserType.GetMethod("GetSetting").Invoke(p, new object[] { "settings", key });
            };
            // Keys match regardless of case, and values come back upper-cased: "true" reads as
            // "TRUE".
            Assert.Equal("TRUE", get(ini, "musicmute"));
            // Only the first '=' splits a line, so the value "a=b" stays whole as "A=B".
            Assert.Equal("A=B", get(ini, "LASTBACKGROUND"));
            // A bare line has no value, yet EnumSection still lists it as key BARE.
            Assert.Null(get(ini, "bare"));
            Assert.Contains("BARE", (string[])parserType.GetMethod("EnumSection").Invoke(ini, new object[] { "Settings" }));

            // The three-string overload is picked by its parameter types.
            parserType.GetMethod("AddSetting", new[] { typeof(string), typeof(string), typeof(string) })
                .Invoke(ini, new object[] { "Settings", "playtime", "90" });
            // The parameterless SaveSettings writes back to the path the parser was built with.
            parserType.GetMethod("SaveSettings", Type.EmptyTypes).Invoke(ini, null);

            // A second parser rereads the saved file, so these checks cover what was written, not
            // the first parser's memory.
            object reread = Activator.CreateInstance(parserType, new object[] { path });
            Assert.Equal("90", get(reread, "PlayTime"));
            Assert.Equal("TRUE", get(reread, "MUSICMUTE"));
            Assert.Equal("A=B", get(reread, "lastbackground"));
            Assert.Null(get(reread, "bare"));
            Assert.Contains("BARE", (string[])parserType.GetMethod("EnumSection").Invoke(reread, new object[] { "SETTINGS" }));
        }
        finally
        {
            // Runs even when an assertion fails, so no temporary file is left behind.
            File.Delete(path);
        }
    }
}
