using System.IO;
using UnityEngine;

/// <summary>
/// Loads data files that ship as Unity resources.
/// </summary>
public class CDralaviaFileLoader : CSingleton<CDralaviaFileLoader>
{
    private const string RESOURCES_FOLDER = "Resources/";

    /// <summary>
    /// Maps an asset path to its resource ("Assets/Data/Resources/Data/Globals.xml" is "Data/Globals")
    /// and parses the TextAsset's text. Throws when the path has no Resources folder or there is no
    /// such resource, so callers can fall back to reading the path from disk.
    /// </summary>
    public Dralavia.Xml.XmlDocument LoadXmlFile(string _AssetPath)
    {
        int idx = _AssetPath.LastIndexOf(RESOURCES_FOLDER);
        if (idx < 0)
            throw new FileNotFoundException("Not a path under a Resources folder: " + _AssetPath);

        string resourceName = _AssetPath.Substring(idx + RESOURCES_FOLDER.Length);
        string extension = Path.GetExtension(resourceName);
        resourceName = resourceName.Substring(0, resourceName.Length - extension.Length);

        TextAsset asset = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
        if (asset == null)
            throw new FileNotFoundException("No resource " + resourceName + " for " + _AssetPath);

        Dralavia.Xml.XmlDocument document = new Dralavia.Xml.XmlDocument();
        // The text keeps a UTF-8 byte order mark of the file, which the XML parser refuses.
        document.LoadXml(asset.text.TrimStart('\uFEFF'));
        return document;
    }
}
