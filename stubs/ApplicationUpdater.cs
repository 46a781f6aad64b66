// Stand-in for the outside updater component Microsoft.Samples.AppUpdater.ApplicationUpdater,
// which no package registry serves: only the members that MainForm uses, doing the work here.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Microsoft.Samples.AppUpdater
{
	public class UpdateCompletedEventArgs : EventArgs
	{
		private bool changesApplied;

		public UpdateCompletedEventArgs(bool changesApplied)
		{
			this.changesApplied = changesApplied;
		}

		/// <summary>
		/// True when every file of the update was copied.
		/// </summary>
		public bool ChangesApplied
		{
			get { return changesApplied; }
		}
	}

	public class UpdaterOptions
	{
		private bool autoCheck;
		private bool autoDownload;

		public bool AutoCheck
		{
			get { return autoCheck; }
			set { autoCheck = value; }
		}

		public bool AutoDownload
		{
			get { return autoDownload; }
			set { autoDownload = value; }
		}
	}

	/// <summary>
	/// ApplicationUpdated asks the GetUpdateList handler whether an update exists and, when one
	/// does, raises DownloadingUpdate; DownloadUpdateAsync copies the update that
	/// UpdateItemResponse names into a folder for its version beside the program, then raises
	/// UpdateCompleted on the thread that created the component.
	/// </summary>
	public class ApplicationUpdater : Component, ISupportInitialize
	{
		public delegate bool GetUpdateListEventHandler(object sender, EventArgs e);
		public delegate void DownloadingUpdateEventHandler(object sender, EventArgs e);
		public delegate void UpdateCompletedEventHandler(object sender, UpdateCompletedEventArgs e);

		public event GetUpdateListEventHandler GetUpdateList;
		public event DownloadingUpdateEventHandler DownloadingUpdate;
		public event UpdateCompletedEventHandler UpdateCompleted;

		private UpdaterOptions options = new UpdaterOptions();
		private string updateItemResponse;
		private SynchronizationContext creatorContext;

		public ApplicationUpdater(IContainer container)
		{
			container.Add(this);
			creatorContext = SynchronizationContext.Current;
			if (creatorContext == null)
				creatorContext = new SynchronizationContext();
		}

		public UpdaterOptions Options
		{
			get { return options; }
		}

		/// <summary>
		/// The location of the update, as the update service answered it.
		/// </summary>
		public string UpdateItemResponse
		{
			get { return updateItemResponse; }
			set { updateItemResponse = value; }
		}

		/// <summary>
		/// Names the running program and its version.
		/// </summary>
		public static AssemblyName GetItemId()
		{
			Assembly program = Assembly.GetEntryAssembly();
			if (program == null)
				program = Assembly.GetCallingAssembly();
			return program.GetName();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public bool ApplicationUpdated()
		{
			bool available = GetUpdateList != null && GetUpdateList(this, EventArgs.Empty);
			if (available && DownloadingUpdate != null)
				DownloadingUpdate(this, EventArgs.Empty);
			return available;
		}

		public void DownloadUpdateAsync()
		{
			string source = updateItemResponse;
			ThreadPool.QueueUserWorkItem(new WaitCallback(Download), source);
		}

		private void Download(object state)
		{
			bool applied;
			try
			{
				DirectoryInfo source = new DirectoryInfo((string)state);
				CopyFolder(source, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, source.Name));
				applied = true;
			}
			catch (Exception)
			{
				applied = false;
			}
			creatorContext.Post(new SendOrPostCallback(RaiseUpdateCompleted), applied);
		}

		private static void CopyFolder(DirectoryInfo source, string target)
		{
			Directory.CreateDirectory(target);
			foreach (FileInfo file in source.GetFiles())
				file.CopyTo(Path.Combine(target, file.Name), true);
			foreach (DirectoryInfo folder in source.GetDirectories())
				CopyFolder(folder, Path.Combine(target, folder.Name));
		}

		private void RaiseUpdateCompleted(object applied)
		{
			if (UpdateCompleted != null)
				UpdateCompleted(this, new UpdateCompletedEventArgs((bool)applied));
		}
	}
}
