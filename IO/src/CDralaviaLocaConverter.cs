/*
 * Exports a localization XML file as one binary file per language. The constructor only stores the
 * source file, output prefix and language list. Convert opens a writer for each language, then
 * walks every text element. For each one it reads the numeric id and appends a record of id, text
 * and a trailing zero byte to each language's file. A missing id or translation stops the export
 * with an exception, and all writers are closed either way.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Dralavia.Xml;
using UnityEngine;

public class CDralaviaLocaConverter
{
    private string _XmlFile;
    private string _OutputPath;
    private List<string> _Languages;

    public CDralaviaLocaConverter(string XmlFile, string OutputPath, List<string> Languages)
    {
        _XmlFile = XmlFile;
        _OutputPath = OutputPath;
        _Languages = Languages;
    }

    public void Convert()
    {
        XmlDocument document = new XmlDocument();
        document.Load(_XmlFile);

        Dictionary<string, BinaryWriter> binaryWriters = new Dictionary<string, BinaryWriter>();
        foreach (string language in _Languages)
        {
            // The file name is plain concatenation, so OutputPath must end with a separator to
            // name a folder: "Out/" with "de" gives "Out/de.dat". FileMode.Create overwrites an
            // existing file, and a language listed twice makes Add throw.
            FileStream stream = new FileStream(_OutputPath + language + ".dat", FileMode.Create);
            binaryWriters.Add(language, new BinaryWriter(stream));
        }

        XmlNodeList texts = document.DocumentElement.GetElementsByTagName("text");
        try
        {
            foreach (XmlNode text in texts)
            {
                int ID = 0;
                bool idNodeFound = false;
                foreach (XmlNode node in text.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && node.Name == "id_text")
                    {
                        // The first id_text element wins because of the break; text that is not a
                        // valid integer makes ToInt32 throw.
                        ID = System.Convert.ToInt32(node.InnerText);
                        idNodeFound = true;
                        break;
                    }
                }
                if (!idNodeFound) throw new InvalidOperationException("Invalid format. Expected ID tag");

                CDralaviaDebug.Log("Converting text with id " + ID + " to binary format");

                foreach (KeyValuePair<string, BinaryWriter> kvp in binaryWriters)
                {
                    string language = kvp.Key;
                    BinaryWriter bw = kvp.Value;

                    string rowText = "";
                    bool languageFound = false;
                    // There is no break here, so if a language element appears twice, the last
                    // one's text is used.
                    foreach (XmlNode node in text.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element && node.Name == language)
                        {
                            rowText = node.InnerText;
                            languageFound = true;
                        }
                    }

                    if (languageFound == false)
                    {
                        // This throws after the earlier languages of the same text may already
                        // have been written, so the closed files can end with an incomplete set of
                        // records.
                        throw new InvalidOperationException("Translation for language " + language + " for ID "
                                                            + ID + " not found.");
                    }

                    // Each record is a 4-byte int, then the string with BinaryWriter's length
                    // prefix, then a zero byte; a reader must consume the three parts in this
                    // order.
                    bw.Write(ID);
                    bw.Write(rowText);
                    bw.Write((byte) 0);
                }
            }
        }
        finally
        {
            foreach (BinaryWriter bw in binaryWriters.Values)
            {
                bw.Close();
            }
        }
    }
}
