/*
 * Each test builds fake releases as version-named folders under UpdateServiceClient.UpdateFolder,
 * each holding a program file and help/evverio.chm. Dispose removes the whole folder. The
 * UpdateCompleted handler records ChangesApplied and sets an event, so tests can wait for the
 * background download with a timeout. Versions are derived from the version parsed out of
 * GetItemId, so the tests hold whatever the program's own version is.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using Evverio.UpdateService;
using Microsoft.Samples.AppUpdater;
using Xunit;

namespace Evverio.Tests
{
	/// <summary>
	/// Help > Update as MainForm joins it: the updater asks the update service through
	/// GetUpdateList, downloads on DownloadingUpdate and reports UpdateCompleted.
	/// </summary>
	public class UpdateTests : IDisposable
	{
		private readonly string updates = UpdateServiceClient.UpdateFolder;
		/// <summary>
		/// The item id string is parsed as an assembly name to get its Version.
		/// </summary>
		private readonly Version current = new AssemblyName(ApplicationUpdater.GetItemId().ToString()).Version;
		private readonly ApplicationUpdater updater = new ApplicationUpdater(new Container());
		private readonly ManualResetEvent completed = new ManualResetEvent(false);
		private bool changesApplied;

		public UpdateTests()
		{
			updater.GetUpdateList += delegate
			{
				string response;
				using (UpdateServiceClient client = new UpdateServiceClient())
				{
					if (!client.CheckForUpdate(ApplicationUpdater.GetItemId().ToString(), out response))
						return false;
				}
				// Whatever the client returns is handed over unchanged as the item to download.
				updater.UpdateItemResponse = response;
				return true;
			};
			updater.DownloadingUpdate += delegate { updater.DownloadUpdateAsync(); };
			updater.UpdateCompleted += delegate (object sender, UpdateCompletedEventArgs e)
			{
				changesApplied = e.ChangesApplied;
				completed.Set();
			};
		}

		public void Dispose()
		{
			updater.Dispose();
			if (Directory.Exists(updates))
				Directory.Delete(updates, true);
		}

		private string Release(Version version)
		{
			string folder = Path.Combine(updates, version.ToString());
			Directory.CreateDirectory(Path.Combine(folder, "help"));
			File.WriteAllText(Path.Combine(folder, "Evverio.exe"), "new program " + version);
			File.WriteAllText(Path.Combine(folder, "help", "evverio.chm"), "new help");
			return folder;
		}

		[Fact]
		public void TheNewestHigherVersionIsDownloadedBesideTheProgram()
		{
			// Revision is floored at 0, so when the current revision is 0 this equals the current
			// version. It is still not higher.
			Version older = new Version(current.Major, current.Minor, current.Build, Math.Max(current.Revision - 1, 0));
			Version newer = new Version(current.Major, current.Minor + 1, 0, 0);
			// Newer bumps the minor number and newest bumps the major number, so only newest
			// should be picked.
			Version newest = new Version(current.Major + 1, 0, 0, 0);
			Release(older);
			Release(newer);
			Release(newest);
			// The download lands in a folder named after the version, inside the program's base
			// directory. The finally block removes it.
			string target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, newest.ToString());
			try
			{
				Assert.True(updater.ApplicationUpdated());
				Assert.True(completed.WaitOne(10000));

				Assert.True(changesApplied);
				Assert.Equal("new program " + newest, File.ReadAllText(Path.Combine(target, "Evverio.exe")));
				Assert.Equal("new help", File.ReadAllText(Path.Combine(target, "help", "evverio.chm")));
			}
			finally
			{
				Directory.Delete(target, true);
			}
		}

		[Fact]
		public void WithoutANewerVersionThereIsNoUpdate()
		{
			Release(current);

			Assert.False(updater.ApplicationUpdated());
			// A short wait is enough here, because no download is started.
			Assert.False(completed.WaitOne(200));
		}

		[Fact]
		public void AnUnreachableUpdateFolderIsAWebException()
		{
			string response;
			// This test creates no release, so the update folder does not exist when the client
			// looks.
			Assert.Throws<System.Net.WebException>(() => new UpdateServiceClient().CheckForUpdate(ApplicationUpdater.GetItemId().ToString(), out response));
		}

		[Fact]
		public void AnUpdateThatCannotBeCopiedIsReportedAsNotApplied()
		{
			updater.UpdateItemResponse = Path.Combine(updates, "9.9.9.9");
			updater.DownloadUpdateAsync();

			Assert.True(completed.WaitOne(10000));
			Assert.False(changesApplied);
		}
	}
}
