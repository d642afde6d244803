/*
 * Holds constant strings for a server URL and a script folder path.
 */
namespace CannonCracker.Core.Generals {
	public class CGlobals {
		public const string databaseURL = "http://192.168.0.21";
		public const string scriptFolder = "/unity/";
	}
}
