// Stand-in for the client of the update web service, which is not reachable here: it does the
// service's work on this machine, over the update folder named by the UpdateFolder setting.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;

namespace Evverio.UpdateService
{
	public class UpdateServiceClient : IDisposable
	{
		/// <summary>
		/// The update folder: the UpdateFolder setting of the program's configuration, taken
		/// from the program's folder when relative; "updates" when there is no such setting.
		/// </summary>
		public static string UpdateFolder
		{
			get
			{
				string folder = ConfigurationManager.AppSettings["UpdateFolder"];
				if (folder == null || folder.Length == 0)
					folder = "updates";
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
			}
		}

		/// <summary>
		/// Finds the newest update, a folder named by its version, whose version is above the
		/// item's; answers true with its location in response, else false.
		/// </summary>
		public bool CheckForUpdate(string itemId, out string response)
		{
			response = null;
			if (!Directory.Exists(UpdateFolder))
				throw new WebException("The update service cannot be reached: " + UpdateFolder);
			Version newest = new AssemblyName(itemId).Version;
			foreach (string folder in Directory.GetDirectories(UpdateFolder))
			{
				Version version;
				if (Version.TryParse(Path.GetFileName(folder), out version) && version > newest)
				{
					newest = version;
					response = folder;
				}
			}
			return response != null;
		}

		public void Dispose()
		{
		}
	}
}
