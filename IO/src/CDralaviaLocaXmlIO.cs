/*
 * Keeps localized texts from an XML file in memory and writes edits back to disk. The constructor
 * loads the document and reads the language list from the root's "languages" attribute. Init
 * builds the id-to-translations cache lazily on first use of Get, GetAll, GetNextId, Edit or
 * Create, while ReloadLocaData builds it eagerly. Lookups read only the cache. Edit and Create
 * change both the document and the cache, re-sort the root's children and save to XmlPath.
 * Language must be set before Get reads it.
 */
using System;
using System.Collections.Generic;

using Dralavia.Xml;

public class CDralaviaLocaXmlIO : CSingleton<CDralaviaLocaXmlIO>, IDralaviaLocaIOManager
{
    private string _Language;
    private List<string> _Languages;
    private XmlDocument _Document;

    /// <summary>
    /// Maps a text id to a dictionary from language name to text; it stays null until Init runs.
    /// </summary>
    private Dictionary<int, Dictionary<string, string>> _Texts;

    /// <summary>
    /// Used for the fallback load in the constructor and for every save in Edit and Create.
    /// </summary>
    private static string _XmlPath = "Assets/Resources/Xml/texts.xml";

    public static string XmlPath
    {
        get { return _XmlPath; }
        set { _XmlPath = value; }
    }

    public List<string> Languages
    {
        get { return _Languages; }
    }

    public string Language
    {
        get
        {
            return _Language;
        }
        set
        {
            _Language = value;
        }
    }

    public CDralaviaLocaXmlIO()
    {
        try
        {
            // Any exception from the file loader falls back to loading the same path with the
            // document's own Load.
            _Document = CDralaviaFileLoader.GetInstance().LoadXmlFile(XmlPath);
        }
        catch (Exception e)
        {
            _Document = new XmlDocument();
            _Document.Load(XmlPath);
        }

        _Languages = new List<string>();
        foreach (XmlAttribute attribute in _Document.DocumentElement.Attributes)
        {
            if (attribute.Name == "languages")
            {
                // A value of "de;en" gives the two languages de and en; a trailing ';' adds an
                // empty name.
                String[] tempLanguages = attribute.InnerText.Split(';');
                foreach (String language in tempLanguages)
                {
                    _Languages.Add(language);
                }
            }
        }
    }

    private void Init()
    {
        _Texts = new Dictionary<int, Dictionary<string, string>>();
        foreach (XmlNode node in _Document.GetElementsByTagName("text"))
        {
            // int.MinValue marks a text without an id_text child, and the check below rejects it.
            int id = int.MinValue;
            Dictionary<string, string> languages = new Dictionary<string, string>();
            foreach (XmlNode lnode in node.ChildNodes)
            {
                if (lnode.Name == "id_text")
                {
                    id = Convert.ToInt32(lnode.InnerText);
                }
                else if (_Languages.Contains(lnode.Name))
                {
                    // Children that are neither id_text nor a listed language, such as comment,
                    // are skipped; a language given twice in one text makes Add throw.
                    languages.Add(lnode.Name, lnode.InnerText);
                }
            }

            // Only listed names are added, and each only once, so equal counts mean every listed
            // language was present.
            if (languages.Count != _Languages.Count || id == int.MinValue)
            {
                CDralaviaDebug.Log("LocaId: " + id + " LangCount: " + languages.Count);
                foreach (KeyValuePair<string, string> kvp in languages)
                {
                    CDralaviaDebug.Log("Key: " + kvp.Key + "Value: " + kvp.Value);
                }
                throw new InvalidOperationException("Syntax error while parsing the xml file.");
            }

            // Two texts with the same id make Add throw.
            _Texts.Add(id, languages);
        }
    }

    /// <summary>
    /// Replaces the document and the language list, then rebuilds the cache at once. The selected
    /// Language is kept, so it may not be in the new list.
    /// </summary>
    public void ReloadLocaData(XmlDocument doc)
    {
        _Document = doc;

        _Languages = new List<string>();
        foreach (XmlAttribute attribute in _Document.DocumentElement.Attributes)
        {
            if (attribute.Name == "languages")
            {
                String[] tempLanguages = attribute.InnerText.Split(';');
                foreach (String language in tempLanguages)
                {
                    _Languages.Add(language);
                    CDralaviaDebug.Log(language);
                }
            }
        }

        Init();
    }

    public string Get(int id)
    {
        if (_Texts == null)
            Init();

        string result;
        Dictionary<string, string> value;
        // For id 5 with Language "de", an empty or missing German text returns "###de(5)" and an
        // unknown id returns "###(5)". Callers get a visible marker instead of an exception.
        if (_Texts.TryGetValue(id, out value))
        {
            // Wenn die id gefunden wurde und die Sprache gefunden wurde
            if (value.TryGetValue(_Language, out result))
            {
                // Wenn es keinen Wert für die Sprache gibt
                if (result == "")
                    return "###" + _Language + "(" + id + ")";
                else
                    return result;
            }
            else
            {
                // Wenn die Sprache nicht gefunden wurde
                return "###" + _Language + "(" + id + ")";
            }
        }
        else
        {
            // Wenn die id nicht gefunden wurde wird irgendein Error ausgegeben.
            return "###(" + id + ")";
        }
    }

    public string Get(int id, object[] args)
    {
        // The looked-up text serves as the format string, so braces in a translation act as
        // placeholders; the marker strings contain none.
        return String.Format(Get(id), args);
    }

    public Dictionary<string, string> GetAll(int id)
    {
        if (_Texts == null)
            Init();

        // Throws KeyNotFoundException for an unknown id. It returns the cached dictionary itself,
        // so changes to it show up in later Get calls.
        return _Texts[id];
    }

    public int Create(string comment)
    {
        return Create("", comment);
    }

    public int Create(string localizedText, string comment)
    {
        return Create(localizedText, comment, GetNextId());
    }

    private int GetNextId()
    {
        if (_Texts == null)
            Init();

        // Starting at 0 means an empty cache or only negative ids yield 1; ids 3 and 7 yield 8.
        int highestId = 0;
        foreach (int key in _Texts.Keys)
        {
            if (highestId < key)
                highestId = key;
        }
        return highestId + 1;
    }

    private int GetNextId(int lower, int upper)
    {
        if (_Texts == null)
            Init();

        List<int> usedIds = new List<int>();
        foreach (int key in _Texts.Keys)
        {
            if (key >= lower && key <= upper)
                usedIds.Add(key);
        }

        // Returns the lowest free id from lower upward: with lower 10 and used ids 10, 11 and 13,
        // it returns 12. If every id up to upper is taken, the result is upper + 1, outside the
        // range.
        int retVal = lower;
        for ( ; usedIds.Contains(retVal); retVal++)
        {
        }

        return retVal;
    }

    public void Edit(int id, string newText)
    {
        Edit(id, _Language, newText);
    }

    public void Edit(int id, string language, string newText)
    {
        if (_Texts == null)
            Init();

        // Only the first text with a matching id is changed; if no id matches, the method returns
        // and nothing is saved.
        foreach (XmlNode node in _Document.DocumentElement.GetElementsByTagName("id_text"))
        {
            if (Convert.ToInt32(node.InnerText) == id)
            {
                foreach (XmlNode lnode in node.ParentNode.ChildNodes )
                {
                    if (lnode.Name == language)
                    {
                        lnode.InnerText = newText;
                        // The cache is updated along with the XML node, so Get sees the new text
                        // without a reload.
                        _Texts[id][language] = newText;

                        // Every edit re-sorts the root's children and writes the whole document to
                        // XmlPath.
                        _Document.DocumentElement.ChildNodes.Sort(XmlElement.SortByFirstChildInnerText);
                        _Document.Save(_XmlPath);
                        return;
                    }
                }
                throw new InvalidOperationException("Syntax error. Language tag not found for lng: " + language);
            }
        }
    }

    public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
    {
        return Create(localizedText, comment, GetNextId(lowerIdLimit, upperIdLimit));
    }

    public int Create(string localizedText, string comment, int id)
    {
        if (_Texts == null)
            Init();

        XmlNode node = _Document.CreateElement("text");
        XmlNode cnode = _Document.CreateElement("comment");
        // id_text is appended before comment and the language elements, so it is the new text's
        // first child.
        XmlNode inode = _Document.CreateElement("id_text");
        inode.InnerText = id.ToString();

        cnode.InnerText = comment;

        node.AppendChild(inode);
        node.AppendChild(cnode);
        foreach (string language in Languages)
        {
            XmlNode singleNode = _Document.CreateElement(language);
            // Only the current language gets the text. The rest stay empty, which Get shows as a
            // marker.
            if (this._Language == language)
                singleNode.InnerText = localizedText;
            else
                singleNode.InnerText = "";

            node.AppendChild(singleNode);
        }

        _Document.DocumentElement.AppendChild(node);
        _Document.DocumentElement.ChildNodes.Sort(XmlElement.SortByFirstChildInnerText);
        _Document.Save(_XmlPath);


        // Mirrors the new element in the cache, so the id is found without rebuilding it.
        Dictionary<string, string> dict = new Dictionary<string, string>();
        foreach (string language in _Languages)
        {
            if (language == this._Language)
            {
                dict.Add(language, localizedText);
            }
            else
            {
                dict.Add(language, "");
            }
        }

        _Texts.Add(id, dict);
        return id;
    }
}
