/*
 * Tests the main window's licence refusal, the recent-files list kept by ProjectSession, the
 * splash and about form, and the help file shipped beside the program. The constructor points
 * XDG_CONFIG_HOME at a fresh temporary folder, and Dispose restores the saved value and deletes
 * that folder. A list saved by one session is therefore read back by a later session in the same
 * test, but it never reaches another test. NewSession calls InitMru before handing a session back,
 * so each session starts from whatever list is already saved.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Evverio.Tests
{
	/// <summary>
	/// The main window's licence check, and the classes it creates behind that check.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so each test gets its own folder name.
		/// </summary>
		private readonly string configHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		/// <summary>
		/// This is read before the constructor overrides the variable, so Dispose can put it back.
		/// When it was unset the value is null, and setting null removes the variable again.
		/// </summary>
		private readonly string savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

		public MainFormTests()
		{
			// The recent-files list is kept per user: each test gets a user folder of its own.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
			// A test that saves no recent files may never create the folder, so it is checked
			// before deleting.
			if (Directory.Exists(configHome))
				Directory.Delete(configHome, true);
		}

		[Fact]
		public void WithoutALicenceFileTheMainWindowIsRefused()
		{
			// Precondition: no licence file is deployed beside the test binaries, otherwise the
			// constructor below would not refuse.
			Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Evverio.MainForm.lic")));

			Assert.Throws<LicenseException>(() => new MainForm());
			// The test checks only that the refusal text exists under this key, not what it says.
			Assert.False(string.IsNullOrEmpty(Common.Strings.Get("InvalidLicenseMsg")));
		}

		private static ProjectSession NewSession(MenuItem menu, ProjectDocument.LoadCompletedHandler handler)
		{
			ProjectSession session = new ProjectSession(menu, handler, MainForm.XmlStringFormat(""));
			// The second session in the tests below sees MruCount 3 only because InitMru runs
			// here, before any other call on the session.
			session.InitMru();
			return session;
		}

		[Fact]
		public void RecentFilesAreListedNewestFirstAndKeptForTheNextRun()
		{
			MenuItem menu = new MenuItem();
			ProjectSession session = NewSession(menu, delegate { });
			Assert.Equal(0, session.MruCount);

			// a.mpp is added twice. The second add moves it to the top rather than listing it
			// again, leaving a, c, b with three entries.
			foreach (string file in new[] { "/p/a.mpp", "/p/b.mpp", "/p/c.mpp", "/p/a.mpp" })
				session.UpdateMruList(file);
			session.UpdateMenu();

			// Menu texts carry a 1-based "&n " prefix in newest-first order.
			Assert.Equal(new[] { "&1 /p/a.mpp", "&2 /p/c.mpp", "&3 /p/b.mpp" }, MenuTexts(menu));
			MenuItem reopened = new MenuItem();
			ProjectSession next = NewSession(reopened, delegate { });
			Assert.Equal(3, next.MruCount);
			Assert.Equal("/p/a.mpp", next.GetMruFile(0));
			Assert.Equal(MenuTexts(menu), MenuTexts(reopened));
		}

		[Fact]
		public void ClickingARecentFilePromotesItAndABrokenOneIsDropped()
		{
			MenuItem menu = new MenuItem();
			string clicked = null;
			ProjectSession session = null;
			// The delegate reads the session variable only when a click happens, so assigning it
			// after construction is enough.
			session = NewSession(menu, delegate (int index, string file)
			{
				clicked = file;
				// MainForm.HandleMruFile: promote, and drop the promoted entry when it fails to load.
				session.PromoteMruIndex(index);
				session.RemoveMruIndex(0);
				session.UpdateMenu();
			});
			foreach (string file in new[] { "/p/a.mpp", "/p/b.mpp", "/p/c.mpp" })
				session.UpdateMruList(file);
			session.UpdateMenu();

			// The menu reads c, b, a, so index 2 is a.mpp. Promoting it moves it to index 0, and
			// RemoveMruIndex(0) then drops it, leaving c and b.
			menu.MenuItems[2].PerformClick();

			Assert.Equal("/p/a.mpp", clicked);
			Assert.Equal(new[] { "&1 /p/c.mpp", "&2 /p/b.mpp" }, MenuTexts(menu));
			// A new session reads two entries, which shows the removal was saved as well.
			Assert.Equal(2, NewSession(new MenuItem(), delegate { }).MruCount);
		}

		private static string[] MenuTexts(MenuItem menu)
		{
			string[] texts = new string[menu.MenuItems.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = menu.MenuItems[i].Text;
			return texts;
		}

		[Fact]
		public void TheSplashShowsAtStartUpAndAsAnAboutBoxThatAClickCloses()
		{
			SplashScreen.SplashManager.ShowSplashScreen();
			Form splash = SplashScreen.SplashManager.Splash;
			Assert.True(splash.Visible);
			SplashScreen.SplashManager.CloseSplashScreen();
			Assert.Null(SplashScreen.SplashManager.Splash);
			Assert.True(splash.IsDisposed);

			// The same form is shown with false, in the mode that a click closes.
			SplashScreen.SplashManager.ShowSplashScreen(false);
			Form about = SplashScreen.SplashManager.Splash;
			Assert.True(about.Visible);
			// OnClick is protected, so it is invoked through reflection to simulate a click
			// without a mouse.
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(about, new object[] { EventArgs.Empty });
			Assert.Null(SplashScreen.SplashManager.Splash);
			Assert.True(about.IsDisposed);
		}

		[Fact]
		public void TheHelpFileLiesBesideTheProgram()
		{
			string help = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "evverio.chm");
			byte[] header = new byte[4];
			using (FileStream stream = File.OpenRead(help))
				stream.Read(header, 0, 4);

			// Compiled HTML Help files begin with the four ASCII bytes "ITSF", so a file that
			// opens but is not a real help file still fails.
			Assert.Equal("ITSF", Encoding.ASCII.GetString(header));
		}
	}
}
