/*
 * Builds the path to a bundled HTML documentation page under the application's data folder and
 * opens it as a file URL.
 */
using System.IO;
using UnityEngine;

public class KGFDocumentation : MonoBehaviour 
{
	public void OpenDocumentation( )
	{
		string path;
		path = Application.dataPath;
		path = Path.Combine(path,"torrovik");
		path = Path.Combine(path,"documentation");
		path = Path.Combine(path,"files");
		path += Path.DirectorySeparatorChar;
		path += "documentation.html";
		// Turns every forward slash into the platform separator so that the whole path uses one
		// kind.
		path = path.Replace('/',Path.DirectorySeparatorChar);
		Application.OpenURL("file://" + path);
	}
}
