/*
 * Runs the application's main window: Main shows a splash screen, builds the form (which validates
 * the license), opens a file named on the command line or the most recent file on restart, and
 * then runs the message loop. Loading a project goes through the Gantt panel first and only then
 * updates the recent-files list, its menu and the Close item. Update checks are driven by the
 * application updater's events, which may dial a connection whose handle is kept in
 * InetConnectionHandle and hung up on each way out. The static returnCode carries the outcome of
 * an accepted update back out of Main.
 */
using ProtoTypeGant1;
using Common;
using SplashScreen;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Resources;
using Microsoft.Samples.AppUpdater;
using System.Xml.XPath;
using Evverio.UpdateService;
using System.Net;
using System.Windows.Forms;

namespace Evverio
{
	[LicenseProvider(typeof(Common.DateLicenseProvider))]
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by LicenseManager.Validate in the constructor and released in Dispose.
		/// </summary>
		private System.ComponentModel.License license = null;

		private ProjectDocument recentFiles;
		private ProjectModel projectModel = new ProjectModel();
		private bool splashClosed = false;
		private DateTime textCreated;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItemClose;
		private MenuItem menuItemViewWeek;
		private GanttPanel mppView1;

		[DllImport("wininet.dll")]
		public static extern uint InternetDial(IntPtr hwnd, [In] string lpszConnectoid, uint dwFlags, ref int lpdwConnection, uint dwReserved);

		[DllImport("wininet.dll")]
		private static extern uint InternetHangUp(int dwConnection, uint dwReserved);
		/// <summary>
		/// Handle filled in by InternetDial; zero means no dialed connection is held, which
		/// HangUpInternetConnection relies on.
		/// </summary>
		int InetConnectionHandle = 0;

		/// <summary>
		/// Exit code returned from Main; it stays 0 unless the user accepts restarting after an
		/// applied update, which sets it to 2.
		/// </summary>
		static int returnCode = 0;
						
		const uint INTERNET_DIAL_FORCE_PROMPT		= 0x2000;
		const uint ERROR_NOT_SUPPORTED				= 631;
		const uint ERROR_NO_CONNECTION				= 668;

		private MenuItem menuItem5;
		private MenuItem menuItem10;
		private MenuItem menuItem11;
		private MenuItem menuItem12;
		private MenuItem menuItemDay;
		private MenuItem menuItemHelp;
		private MenuItem menuItem14;
		private MenuItem menuItem17;
		private MenuItem menuItemAbout;
		private MenuItem menuItem6;
		private MenuItem menuItemRecentFilesSeparator;
		private MenuItem menuItemRecentFiles;
		private MenuItem menuItem8;
		private MenuItem menuItemExit;
		private System.ComponentModel.IContainer components;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			this.license = LicenseManager.Validate(typeof(MainForm), this);
			// The license check above runs first, so an invalid license throws LicenseException
			// before the menus and panel are built; InitializeComponent must precede SetProject
			// because it creates mppView1.
			InitializeComponent();
			mppView1.SetProject(ref projectModel);

			// The recent-files list starts from an MruList document with no entries and calls
			// HandleMruFile when an entry is chosen.
			recentFiles = new ProjectSession(this.menuItemRecentFiles, new ProjectDocument.LoadCompletedHandler(HandleMruFile), XmlStringFormat(""));
			
			recentFiles.InitMru();
			// Shows or hides the recent-files menu items to match the count InitMru produced.
			UpdateProjectMru();
			
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The license is nulled after disposal, so a second Dispose call skips it.
				if (license != null)
				{
					license.Dispose();
					license = null;
				}
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(MainForm));
			this.components = new System.ComponentModel.Container();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItemClose = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemRecentFiles = new System.Windows.Forms.MenuItem();
			this.menuItemRecentFilesSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItemDay = new System.Windows.Forms.MenuItem();
			this.menuItemViewWeek = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.mppView1 = new GanttPanel();
			this.applicationUpdater = new Microsoft.Samples.AppUpdater.ApplicationUpdater(this.components);
			((System.ComponentModel.ISupportInitialize)(this.applicationUpdater)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem10,
																					  this.menuItem12});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem8,
																					  this.menuItemClose,
																					  this.menuItem5,
																					  this.menuItemRecentFiles,
																					  this.menuItemRecentFilesSeparator,
																					  this.menuItemExit});
			this.menuItem1.Text = "&File";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 0;
			this.menuItem8.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItem8.Text = "&Open...";
			this.menuItem8.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItemClose
			// 
			this.menuItemClose.Enabled = false;
			this.menuItemClose.Index = 1;
			this.menuItemClose.Text = "&Close";
			this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// menuItemRecentFiles
			// 
			this.menuItemRecentFiles.Index = 3;
			this.menuItemRecentFiles.Text = "";
			// 
			// menuItemRecentFilesSeparator
			// 
			this.menuItemRecentFilesSeparator.Index = 4;
			this.menuItemRecentFilesSeparator.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 5;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 1;
			this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemDay,
																					   this.menuItemViewWeek});
			this.menuItem10.Text = "&View";
			// 
			// menuItemDay
			// 
			this.menuItemDay.Index = 0;
			this.menuItemDay.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuItemDay.Text = "&Day";
			this.menuItemDay.Click += new System.EventHandler(this.menuItemDay_Click);
			// 
			// menuItemViewWeek
			// 
			this.menuItemViewWeek.Checked = true;
			this.menuItemViewWeek.Index = 1;
			this.menuItemViewWeek.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this.menuItemViewWeek.Text = "&Week";
			this.menuItemViewWeek.Click += new System.EventHandler(this.menuItemViewWeek_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 2;
			this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemHelp,
																					   this.menuItem17,
																					   this.menuItem14,
																					   this.menuItem6,
																					   this.menuItem11,
																					   this.menuItemAbout});
			this.menuItem12.Text = "&Help";
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 0;
			this.menuItemHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.menuItemHelp.Text = "&Contents...";
			this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 1;
			this.menuItem17.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItem17.Text = "&Index...";
			this.menuItem17.Click += new System.EventHandler(this.menuItemIndex_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 2;
			this.menuItem14.Text = "-";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 3;
			this.menuItem6.Text = "&Update...";
			this.menuItem6.Click += new System.EventHandler(this.menuItemUpdate_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 4;
			this.menuItem11.Text = "-";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 5;
			this.menuItemAbout.Text = "&About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// mppView1
			// 
			this.mppView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mppView1.Location = new System.Drawing.Point(0, 0);
			this.mppView1.Name = "mppView1";
			this.mppView1.Size = new System.Drawing.Size(632, 363);
			this.mppView1.TabIndex = 0;
			// 
			// applicationUpdater
			// 
			this.applicationUpdater.Options.AutoCheck = false;
			this.applicationUpdater.Options.AutoDownload = false;
			this.applicationUpdater.GetUpdateList += new Microsoft.Samples.AppUpdater.ApplicationUpdater.GetUpdateListEventHandler(this.applicationUpdater_GetUpdateList);
			this.applicationUpdater.DownloadingUpdate += new Microsoft.Samples.AppUpdater.ApplicationUpdater.DownloadingUpdateEventHandler(this.applicationUpdater_DownloadingUpdate);
			this.applicationUpdater.UpdateCompleted += new Microsoft.Samples.AppUpdater.ApplicationUpdater.UpdateCompletedEventHandler(this.applicationUpdater_UpdateCompleted);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 363);
			this.Controls.Add(this.mppView1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(640, 390);
			this.Name = "Evverio";
			this.Text = "Evverio";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.Evverio_Layout);
			((System.ComponentModel.ISupportInitialize)(this.applicationUpdater)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		[STAThread]
		static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			SplashScreen.SplashManager.ShowSplashScreen();

			Application.DoEvents(); // Process wm_paint if needed
			Thread.Sleep(5000); // Wait for a while to show the SplashScreen

			try
			{
				MainForm form = new MainForm();
				string fileName = null;
				// The last plain argument wins, and each /appstartversion is skipped together with
				// the value after it so that value is never taken as a file name; for example,
				// {"/appstartversion", "1", "a.mpp"} loads a.mpp.
				for (int i = 0; i < args.Length; i++)
				{
					//skip the appstartversion argument together with its value
					if (args[i] == "/appstartversion")
					{
						i++;
						continue;
					}
					if (args[i] == "/restart")
					{
						//reopen the most recently used file
						try
						{
							// If reading the first recent entry throws, the exception is swallowed
							// and fileName keeps its previous value.
							fileName = form.recentFiles.GetMruFile(0);
						}
						catch
						{
						}
					}
					else
						fileName = args[i];
				}
				// The load runs before Application.Run, so a load failure shows its message box
				// before the main window appears.
				if (fileName != null)
					form._LoadProject(fileName);
				Application.Run(form);
			}
			catch (LicenseException)
			{
				// The splash may still be open here because the form never reached its first
				// layout.
				if (SplashScreen.SplashManager.Splash != null)
					SplashScreen.SplashManager.CloseSplashScreen();
				MessageBox.Show(Strings.Get("InvalidLicenseMsg"), "Invalid License", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch
			{
				// Any other failure during startup or in the message loop ends here, and
				// returnCode is still returned.
				MessageBox.Show("An unexpected error was encountered. If problem persists please contact support at http://www.support-site.example.", "HD Evverio", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return returnCode;
		}

		/*-------------------------------------------
		* Utility functions / callback events to 
		* enable interaction with the MRU list
		*/
		
		/// <summary>
		/// Load given file into controlling object
		/// </summary>
		/// <param name="fileName">The file name (normally a path</param>
		private void _LoadProject(string fileName)
		{
			// just in case the load bombs out
			try
			{
				// LoadProject runs first, so the title, the recent list and the Close item change
				// only after a load that did not throw.
				mppView1.LoadProject(fileName);
				this.Text = "Evverio - " + fileName;
				recentFiles.UpdateMruList(fileName);
				recentFiles.UpdateMenu();
				UpdateProjectMru();
				menuItemClose.Enabled = true;
			}
			catch
			{
				MessageBox.Show(this, "HD Evverio cannot open the file.\n\nCheck that the file is in a recognised format.",
					"HD Evverio", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.InitialDirectory = @"c:\";

			openFileDialog1.Filter = "MPP files (*.mpp)|*.mpp|All files (*.*)|*.*";
			// FilterIndex is 1-based, so 2 selects All files (*.*) rather than MPP files.
			openFileDialog1.FilterIndex = 2;
			openFileDialog1.RestoreDirectory = true;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				_LoadProject(openFileDialog1.FileName);
			}
		}

		/// <summary>
		/// Event Method for each MRU file item: user clicks to open
		/// </summary>
		/// <param name="index">Index of selected item</param>
		/// <param name="filename">Full path to file</param>
		private void HandleMruFile(int index, string filename)
		{
			try
			{
				// Unlike _LoadProject, this does not call UpdateMruList; the existing entry is
				// moved to the top by its index.
				recentFiles.PromoteMruIndex(index);
				mppView1.LoadProject(filename);
				this.Text = "Evverio - " + filename;
				menuItemClose.Enabled = true;
			}
			catch
			{
				// The failed file was promoted to the top, so that is the entry to drop.
				recentFiles.RemoveMruIndex(0);
				recentFiles.UpdateMenu();
				UpdateProjectMru();
				MessageBox.Show(this, "HD Evverio cannot open the file.\n\nCheck that the file is in a recognised format.",
					"HD Evverio", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Evverio_Layout(object sender, LayoutEventArgs e)
		{
			// Layout fires many times; the flag makes the splash close only on the first layout of
			// the main form.
			if(!this.splashClosed)
			{
				this.splashClosed=true;                  // Set indicator to TRUE
				textCreated=DateTime.Now;
				if (SplashScreen.SplashManager.Splash != null)
				{
					// Owning the splash keeps it above the main form while Activate brings the
					// form forward.
					SplashScreen.SplashManager.Splash.Owner = this;
				}
				this.Activate();
				SplashScreen.SplashManager.CloseSplashScreen();
			}
		}

		/// <summary>
		/// The XML text of a recent-files list holding the given File entries.
		/// </summary>
		public static string XmlStringFormat(string entries)
		{
			// Passing an empty string, as the constructor does, gives a root element with no File
			// entries.
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><MruList>" + entries + "</MruList>";
		}

		private void UpdateProjectMru()
		{
			// The recent-files item and its separator are shown or hidden together, so no lone
			// separator appears when the list is empty.
			if (recentFiles.MruCount > 0)
			{
				menuItemRecentFilesSeparator.Visible = true;
				menuItemRecentFiles.Visible = true;
			}
			else
			{
				menuItemRecentFilesSeparator.Visible = false;
				menuItemRecentFiles.Visible = false;
			}
		}

		private bool applicationUpdater_GetUpdateList(System.Object sender, System.EventArgs e)
		{
			// Any connection left from an earlier check is dropped before a new one may be dialed.
			HangUpInternetConnection();

			bool updatesAvailable = false;
			string response = null;

			string itemId = Microsoft.Samples.AppUpdater.ApplicationUpdater.GetItemId().ToString();
			using (UpdateService.UpdateServiceClient client = new UpdateService.UpdateServiceClient())
			{
				try
				{
					updatesAvailable = client.CheckForUpdate(itemId, out response);
				}
				catch (WebException)
				{
					IntPtr hwnd = IntPtr.Zero;
					// After a web failure the user is prompted to dial; the handle is written into
					// InetConnectionHandle for a later hang-up, and the check is retried once.
					uint dialResult = InternetDial(hwnd, "", INTERNET_DIAL_FORCE_PROMPT, ref InetConnectionHandle, 0);
					if (dialResult == ERROR_NO_CONNECTION)
					{
						throw new WebException("A connection could not be established");
					}
					if (dialResult == ERROR_NOT_SUPPORTED)
					{
						// This case is marked only by its empty message; menuItemUpdate_Click
						// shows no error box when the caught message is empty.
						throw new Exception("");
					}

					updatesAvailable = client.CheckForUpdate(itemId, out response);
				}
			}

			// When updates exist, the response is handed to the updater and the connection is kept
			// for the download steps, which hang it up; otherwise it is closed here.
			if (updatesAvailable)
				applicationUpdater.UpdateItemResponse = response;
			else
				HangUpInternetConnection();

			return updatesAvailable;

		}

		private void applicationUpdater_DownloadingUpdate(object sender, EventArgs e)
		{
			string message = "An update was detected. Do you want to download the update now?";
			// Yes starts the download asynchronously; No releases the dialed connection right
			// away.
			if (MessageBox.Show(message, "HD Evverio", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
			{
				applicationUpdater.DownloadUpdateAsync();
			}
			else
			{
				HangUpInternetConnection();
			}
		}

		private void applicationUpdater_UpdateCompleted(object sender, Microsoft.Samples.AppUpdater.UpdateCompletedEventArgs e)
		{
			HangUpInternetConnection();
			if (e.ChangesApplied)
			{
				string message = "An update was completed. Do you want to start using the new update now?";
				if (MessageBox.Show(message, "HD Evverio", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Main returns returnCode once Close ends the message loop, so the 2 becomes
					// the process exit code.
					returnCode = 2;
					this.Close();
				}
			}
			else
			{
				string message = "An attempt to update this application failed.  This application will attempt to update itself the next time the app is run.";
				MessageBox.Show(message, "HD Evverio", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void menuItemViewWeek_Click(object sender, System.EventArgs e)
		{
			// Week and Day act as a pair of exclusive checks; Week maps to ZoomOut and Day to
			// ZoomIn.
			menuItemViewWeek.Checked = true;
			menuItemDay.Checked = false;
			mppView1.ZoomOut();
		}

		private void menuItemDay_Click(object sender, System.EventArgs e)
		{
			menuItemDay.Checked = true;
			menuItemViewWeek.Checked = false;
			mppView1.ZoomIn();
		}

		private void menuItemClose_Click(object sender, System.EventArgs e)
		{
			projectModel.Reset();
			// Disabling Close is what MainForm_Closing checks to decide whether a reset is still
			// needed.
			menuItemClose.Enabled = false;
		}

		private void menuItemUpdate_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (applicationUpdater.ApplicationUpdated() == false)
					MessageBox.Show(this, "No update available. You are currently using the latest version of Evverio.", "HD Evverio", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(Exception exp)
			{
				// Any failure releases a dialed connection before reporting, and an exception with
				// an empty message is not shown.
				HangUpInternetConnection();
				if (exp.Message != "")
					MessageBox.Show(this, "An unexpected error has occured while attempting to update this application. Please try again later.", "HD Evverio", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			// The About box reuses the splash screen, called with false.
			SplashScreen.SplashManager.ShowSplashScreen(false);
		}

		private void menuItemHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, "evverio.chm");
		}
		
		private void menuItemIndex_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelpIndex(this, "evverio.chm");
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The dialed connection is released on every close, and an open project is reset
			// through the same handler as the Close menu item.
			HangUpInternetConnection();
			if (menuItemClose.Enabled)
			{
				menuItemClose_Click(sender, e);
			}
		}

		private void HangUpInternetConnection()
		{
			// Zero marks that no connection is held, so the many callers hang up at most once per
			// dial.
			if (InetConnectionHandle != 0)
			{
				InternetHangUp(InetConnectionHandle, 0);
				InetConnectionHandle = 0;
			}
		}

	}
}
