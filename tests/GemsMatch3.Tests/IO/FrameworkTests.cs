/*
 * Checks the framework's non-GUI parts: the master manager's registry and update loop,
 * CDataStorage save and load, Dralavia.IO.BinaryReader against the BCL BinaryWriter, the loca
 * converter's .dat format, CDralaviaLocaXmlIO lookups and edits, XmlNodeList sorting, and CRC-32.
 * The test managers record each add, remove and update in shared static lists, which the registry
 * test clears before it reads them. Each test instance creates its own temporary directory and
 * deletes it with its contents in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace IO.Tests
{
    /// <summary>
    /// Calls and Elapsed are static and shared by all test managers; the registry test clears them
    /// before reading them.
    /// </summary>
    public class RecManager : CDralaviaManagerBase
    {
        public static List<string> Calls = new List<string>();
        public static List<float> Elapsed = new List<float>();
        protected override void OnAddManager() { Calls.Add("add " + Name); }
        protected override void OnRemoveManager() { Calls.Add("remove " + Name); }
        protected override void OnUpdateManager(float aTimeElapsed) { Calls.Add("update " + Name); Elapsed.Add(aTimeElapsed); }
    }

    /// <summary>
    /// Differs from RecManager only in type, so Get&lt;SubManager&gt; can find it.
    /// </summary>
    public class SubManager : RecManager { }

    public class SpawningManager : RecManager
    {
        protected override void OnUpdateManager(float aTimeElapsed)
        {
            base.OnUpdateManager(aTimeElapsed);
            // Adds "late" during the first update that finds none, so a manager joins while the
            // loop is running.
            if (CDralaviaMasterManager.Instance.Get<SubManager>() == null)
                CDralaviaMasterManager.Instance.AddManager<SubManager>("late");
        }
    }

    public class FrameworkTests : IDisposable
    {
        private readonly string m_Dir;

        public FrameworkTests()
        {
            m_Dir = Path.Combine(Path.GetTempPath(), "io_tests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void ManagerRegistryAndUpdateLoop()
        {
            CDralaviaMasterManager mm = CDralaviaMasterManager.Instance;
            // Removes managers left by earlier tests before the engine reset.
            mm.DestroyAllManagers();
            // A clean engine with the one updater the master manager makes on first access.
            EngineHost.Reset();
            new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
            RecManager.Calls.Clear();

            mm.AddManager<RecManager>("a");
            mm.AddManager<SpawningManager>("b");
            Assert.Equal(new[] { "add a", "add b" }, RecManager.Calls);
            Assert.Equal("b", mm.Get<SpawningManager>().Name);

            // The MasterManagerUpdater object drives the managers each frame.
            EngineHost.Step();
            RecManager.Calls.Clear();
            RecManager.Elapsed.Clear();
            // A time scale of 0.5 for one 1/60 s frame.
            Time.timeScale = 0.5f;
            EngineHost.Step();
            Time.timeScale = 1f;
            // Same elapsed (scaled) time for all, in order of adding; "late" was added during the
            // first frame's update and joined this one.
            Assert.Equal(new[] { "update a", "update b", "update late" }, RecManager.Calls);
            foreach (float elapsed in RecManager.Elapsed)
                Assert.Equal(0.5f / 60f, elapsed, 4);
            // The scaled delta (0.5 / 60) goes to every manager and to CUtils.DeltaTime, while
            // DeltaTimeUnaffected keeps 1/60.
            Assert.Equal(0.5f / 60f, CUtils.DeltaTime, 4);
            Assert.Equal(1f / 60f, CUtils.DeltaTimeUnaffected, 4);

            RecManager.Calls.Clear();
            Assert.True(mm.RemoveManager("a"));
            // A name that is no longer registered gives false.
            Assert.False(mm.RemoveManager("a"));
            mm.DestroyAllManagers();
            // After "a" is gone, the rest are removed in reverse order of adding: "late", then
            // "b".
            Assert.Equal(new[] { "remove a", "remove late", "remove b" }, RecManager.Calls);
            Assert.Null(mm.Get<RecManager>());
        }

        private static byte[] Bytes(int _Count, int _Seed)
        {
            byte[] data = new byte[_Count];
            // A repeatable pattern wrapping at 256, with the seed telling sets apart; Bytes(3, 1)
            // is 1, 8, 15.
            for (int i = 0; i < _Count; ++i) data[i] = (byte)(i * 7 + _Seed);
            return data;
        }

        [Fact]
        public void DataStorageRoundTrip()
        {
            string file = Path.Combine(m_Dir, "save.dat");
            // 64-byte raw blocks hold 52 bytes each, so slot 0 spans three blocks.
            CDataStorage storage = new CDataStorage(8, 4, 64);
            storage.WriteDataBlock(0, Bytes(150, 1));
            // Slot 2 gets 10 bytes with version 3.
            storage.WriteDataBlock(2, Bytes(10, 2), 3);
            storage.Save(file);

            CDataStorage loaded = new CDataStorage(8, 4, 64);
            loaded.Load(file);
            Assert.Equal(Bytes(150, 1), loaded.ReadDataBlock(0, null));
            Assert.Equal(Bytes(10, 2), loaded.ReadDataBlock(2, null, 3));
            // Asking for version 4 of a slot stored as version 3 gives null.
            Assert.Null(loaded.ReadDataBlock(2, null, 4));

            // Slot 1 takes the four free blocks; then neither a longer slot 2 nor a new slot 3 fits,
            // and slot 2 keeps its data.
            loaded.WriteDataBlock(1, Bytes(200, 3));
            loaded.WriteDataBlock(2, Bytes(60, 4), 5);
            loaded.WriteDataBlock(3, Bytes(1, 4));
            Assert.Equal(Bytes(10, 2), loaded.ReadDataBlock(2, null, 3));
        }

        [Fact]
        public void DataStorageSavesRewriteWithNewVersionOrShorterData()
        {
            string file = Path.Combine(m_Dir, "save.dat");
            CDataStorage storage = new CDataStorage(8, 4, 64);
            storage.WriteDataBlock(1, Bytes(100, 5), 1);
            storage.Save(file);
            // Same bytes, new version; then a prefix of the old data.
            storage.WriteDataBlock(1, Bytes(100, 5), 2);
            storage.Save(file);
            CDataStorage loaded = new CDataStorage(8, 4, 64);
            loaded.Load(file);
            Assert.Equal(Bytes(100, 5), loaded.ReadDataBlock(1, null, 2));

            byte[] prefix = new byte[40];
            Array.Copy(Bytes(100, 5), prefix, 40);
            storage.WriteDataBlock(1, prefix, 2);
            storage.Save(file);
            loaded = new CDataStorage(8, 4, 64);
            loaded.Load(file);
            Assert.Equal(prefix, loaded.ReadDataBlock(1, null, 2));

            // Shorter data before a save, then longer data of the same bytes: the block's size is
            // saved as well.
            storage.WriteDataBlock(0, Bytes(100, 5));
            storage.WriteDataBlock(0, Bytes(40, 5));
            storage.Save(file);
            // 52 bytes fill exactly one block's payload.
            storage.WriteDataBlock(0, Bytes(52, 5));
            storage.Save(file);
            loaded = new CDataStorage(8, 4, 64);
            loaded.Load(file);
            Assert.Equal(Bytes(52, 5), loaded.ReadDataBlock(0, null));
        }

        [Fact]
        public void BinaryReaderReadsWhatBinaryWriterWrote()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            // Values of each width in the BCL BinaryWriter's little-endian format, which the
            // Dralavia reader must read back in the same order.
            bw.Write(-42); bw.Write(4000000000u); bw.Write(1.5f); bw.Write(-2.25); bw.Write((short)-7);
            bw.Write((ushort)65000); bw.Write((byte)200); bw.Write(new byte[] { 1, 2, 3 });
            bw.Flush();
            ms.Position = 0;

            Dralavia.IO.BinaryReader br = new Dralavia.IO.BinaryReader(ms);
            Assert.Equal(-42, br.ReadInt32());
            Assert.Equal(4000000000u, br.ReadUInt32());
            Assert.Equal(1.5f, br.ReadSingle());
            Assert.Equal(-2.25, br.ReadDouble());
            Assert.Equal((short)-7, br.ReadInt16());
            Assert.Equal((ushort)65000, br.ReadUInt16());
            Assert.Equal((byte)200, br.ReadByte());
            Assert.Equal(new byte[] { 1, 2, 3 }, br.ReadBytes(3));
            // Seeking back 3 bytes re-reads the first of the three.
            br.Seek(-3, SeekOrigin.Current);
            Assert.Equal((byte)1, br.ReadByte());
        }

        private string WriteTexts()
        {
            string file = Path.Combine(m_Dir, "texts.xml");
            // Id 10 comes before id 9 in the file, and id 9 has an empty English text.
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<texts languages=\"de;en\">\n" +
                "  <text><id_text>10</id_text><comment>c</comment><de>Hallo {0}</de><en>Hi {0}</en></text>\n" +
                "  <text><id_text>9</id_text><comment>c</comment><de>Nur deutsch</de><en></en></text>\n" +
                "</texts>\n");
            return file;
        }

        [Fact]
        public void LocaConverterWritesOneDatPerLanguage()
        {
            // The output folder is given with a trailing slash; one .dat file is written per
            // listed language.
            CDralaviaLocaConverter converter = new CDralaviaLocaConverter(WriteTexts(), m_Dir + "/", new List<string> { "en", "de" });
            converter.Convert();

            // Per entry, in document order: int32 id, 7-bit length + UTF-8 text, a zero byte.
            byte[] en = File.ReadAllBytes(Path.Combine(m_Dir, "en.dat"));
            // "Hi {0}" is 6 bytes; id 9 has length 0 and then its zero byte.
            byte[] expected = new byte[] { 10, 0, 0, 0, 6, (byte)'H', (byte)'i', (byte)' ', (byte)'{', (byte)'0', (byte)'}', 0, 9, 0, 0, 0, 0, 0 };
            Assert.Equal(expected, en);
            byte[] de = File.ReadAllBytes(Path.Combine(m_Dir, "de.dat"));
            // German: id 10 with "Hallo {0}" (9 bytes), then id 9 with "Nur deutsch" (11 bytes).
            Assert.Equal(4 + 1 + 9 + 1 + 4 + 1 + 11 + 1, de.Length);
            // The second text starts at 4 + 1 + 9 + 1 + 4 + 1 = 20.
            Assert.Equal("Nur deutsch", Encoding.UTF8.GetString(de, 20, 11));
        }

        [Fact]
        public void LocaXmlIOGetCreateEdit()
        {
            string file = WriteTexts();
            CDralaviaLocaXmlIO.XmlPath = file;
            CDralaviaLocaXmlIO loca = new CDralaviaLocaXmlIO();
            loca.Language = "en";
            // Languages keep the order of the languages attribute, "de;en".
            Assert.Equal(new List<string> { "de", "en" }, loca.Languages);
            Assert.Equal("Hi Bob", loca.Get(10, new object[] { "Bob" }));
            // An empty text gives "###", the language and the id; an unknown id gives "###" with
            // no language.
            Assert.Equal("###en(9)", loca.Get(9));
            Assert.Equal("###(77)", loca.Get(77));

            // The new id is one above the highest existing one, 10.
            int id = loca.Create("New", "a comment");
            Assert.Equal(11, id);
            // Without a language argument the edit goes to the current language, en.
            loca.Edit(9, "Only English");
            loca.Edit(10, "de", "Servus {0}");

            // A fresh instance reads the file again, so the create and the edits were saved.
            CDralaviaLocaXmlIO reloaded = new CDralaviaLocaXmlIO();
            reloaded.Language = "en";
            Assert.Equal("New", reloaded.Get(11));
            Assert.Equal("Only English", reloaded.Get(9));
            reloaded.Language = "de";
            // Id 11 was created with English text only.
            Assert.Equal("###de(11)", reloaded.Get(11));
            Assert.Equal("Servus {0}", reloaded.Get(10));
        }

        [Fact]
        public void LocaXmlIOReadsTheTextsResource()
        {
            // Only the loader finds it: the asset path is not a file relative to the working folder.
            Directory.CreateDirectory(Path.Combine(m_Dir, "Assets/Resources/Xml"));
            // Written with a UTF-8 byte order mark.
            File.WriteAllText(Path.Combine(m_Dir, "Assets/Resources/Xml/texts.xml"), File.ReadAllText(WriteTexts()), new UTF8Encoding(true));
            // Sends resource loading to the temporary folder; it is cleared in finally so later
            // tests use the default.
            EngineHost.AssetsRoot = m_Dir;
            CDralaviaLocaXmlIO.XmlPath = "Assets/Resources/Xml/texts.xml";
            try
            {
                CDralaviaLocaXmlIO loca = new CDralaviaLocaXmlIO();
                loca.Language = "de";
                Assert.Equal("Nur deutsch", loca.Get(9));
            }
            finally
            {
                EngineHost.AssetsRoot = null;
            }
        }

        [Fact]
        public void XmlNodeListSortReordersTheSavedDocument()
        {
            string file = WriteTexts();
            Dralavia.Xml.XmlDocument doc = new Dralavia.Xml.XmlDocument();
            doc.Load(file);
            // Sorts the text elements by the inner text of their first child, id_text.
            doc.DocumentElement.ChildNodes.Sort(Dralavia.Xml.XmlElement.SortByFirstChildInnerText);
            doc.Save(file);

            Dralavia.Xml.XmlDocument saved = new Dralavia.Xml.XmlDocument();
            saved.Load(file);
            List<string> ids = new List<string>();
            foreach (Dralavia.Xml.XmlNode node in saved.GetElementsByTagName("id_text"))
                ids.Add(node.InnerText);
            // Numeric order: 9 before 10.
            Assert.Equal(new[] { "9", "10" }, ids);
            // The root's languages attribute survives the sort and the save.
            Assert.Equal("de;en", saved.DocumentElement.GetAttribute("languages"));
        }

        [Fact]
        public void Crc32KnownValue()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            // 0xCBF43926 is the well-known CRC-32 check value for the ASCII digits "123456789";
            // the byte form is compared with BitConverter's bytes of the same value.
            Assert.Equal(0xCBF43926u, CChecksumCalculator.Instance.ComputeChecksum(data));
            Assert.Equal(BitConverter.GetBytes(0xCBF43926u), CChecksumCalculator.Instance.ComputeChecksumBytes(data, true));
        }
    }
}
