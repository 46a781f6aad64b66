using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Evverio
{
	/// <summary>
	/// The recent-files list that MainForm keeps.
	/// </summary>
	public abstract class ProjectDocument
	{
		public delegate void LoadCompletedHandler(int index, string filename);

		public abstract void InitMru();
		public abstract void UpdateMenu();
		public abstract void UpdateMruList(string fileName);
		public abstract void PromoteMruIndex(int index);
		public abstract void RemoveMruIndex(int index);
		public abstract string GetMruFile(int index);
		public abstract int MruCount { get; }
	}

	/// <summary>
	/// Recent files, newest first, shown as numbered items under a menu item and kept per user as
	/// XML so that they survive a restart.
	/// </summary>
	public class ProjectSession : ProjectDocument
	{
		private MenuItem mruMenu;
		private LoadCompletedHandler loadHandler;
		private string defaultXml;
		private ArrayList files = new ArrayList();

		public ProjectSession(MenuItem mruMenu, LoadCompletedHandler loadHandler, string defaultXml)
		{
			this.mruMenu = mruMenu;
			this.loadHandler = loadHandler;
			this.defaultXml = defaultXml;
			mruMenu.Text = "Recent &Files";
		}

		public static string MruPath
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evverio"), "mru.xml");
			}
		}

		/// <summary>
		/// Loads the saved list, or the default one when none is saved, and shows it.
		/// </summary>
		public override void InitMru()
		{
			XmlDocument document = new XmlDocument();
			if (File.Exists(MruPath))
				document.Load(MruPath);
			else
				document.LoadXml(defaultXml);
			files.Clear();
			foreach (XmlNode node in document.SelectNodes("/MruList/File"))
				files.Add(node.InnerText);
			UpdateMenu();
		}

		private void Save()
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement("MruList"));
			foreach (string file in files)
				document.DocumentElement.AppendChild(document.CreateElement("File")).InnerText = file;
			Directory.CreateDirectory(Path.GetDirectoryName(MruPath));
			document.Save(MruPath);
		}

		public override void UpdateMenu()
		{
			mruMenu.MenuItems.Clear();
			for (int i = 0; i < files.Count; i++)
				mruMenu.MenuItems.Add(new MenuItem(string.Format("&{0} {1}", i + 1, files[i]), new EventHandler(MruItemClicked)));
		}

		private void MruItemClicked(object sender, EventArgs e)
		{
			int index = ((MenuItem)sender).Index;
			loadHandler(index, (string)files[index]);
		}

		/// <summary>
		/// Puts the path first, once, and saves the list.
		/// </summary>
		public override void UpdateMruList(string fileName)
		{
			files.Remove(fileName);
			files.Insert(0, fileName);
			Save();
		}

		public override void PromoteMruIndex(int index)
		{
			UpdateMruList((string)files[index]);
			UpdateMenu();
		}

		public override void RemoveMruIndex(int index)
		{
			files.RemoveAt(index);
			Save();
		}

		public override string GetMruFile(int index)
		{
			return (string)files[index];
		}

		public override int MruCount
		{
			get { return files.Count; }
		}
	}
}
