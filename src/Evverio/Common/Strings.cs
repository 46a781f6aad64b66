/*
 * Looks up named strings in the Evverio.Common.Strings resources of this assembly through one
 * shared ResourceManager.
 */
using System.Resources;

namespace Common
{
	/// <summary>
	/// The program's string resources.
	/// </summary>
	public class Strings
	{
		private static ResourceManager resources = new ResourceManager("Evverio.Common.Strings", typeof(Strings).Assembly);

		private Strings()
		{
		}

		public static string Get(string name)
		{
			return resources.GetString(name);
		}
	}
}
