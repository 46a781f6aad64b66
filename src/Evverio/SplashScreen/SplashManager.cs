using System;
using System.Drawing;
using System.Windows.Forms;

namespace SplashScreen
{
	/// <summary>
	/// Shows the splash at start-up, and again as the About box.
	/// </summary>
	public class SplashManager
	{
		private static SplashForm splash;

		private SplashManager()
		{
		}

		/// <summary>
		/// The splash form while it is shown, else null.
		/// </summary>
		public static Form Splash
		{
			get { return splash; }
		}

		public static void ShowSplashScreen()
		{
			ShowSplashScreen(true);
		}

		/// <summary>
		/// At start-up the splash stays until CloseSplashScreen; as the About box (startUp false)
		/// it also closes when clicked.
		/// </summary>
		public static void ShowSplashScreen(bool startUp)
		{
			CloseSplashScreen();
			splash = new SplashForm(!startUp);
			splash.Show();
			splash.Refresh();
		}

		public static void CloseSplashScreen()
		{
			if (splash != null)
			{
				SplashForm closing = splash;
				splash = null;
				closing.Close();
			}
		}

		private class SplashForm : Form
		{
			public SplashForm(bool closeOnClick)
			{
				Label name = new Label();
				name.Font = new Font("Tahoma", 20f, FontStyle.Bold);
				name.Text = "Evverio";
				name.TextAlign = ContentAlignment.MiddleCenter;
				name.SetBounds(0, 40, 360, 50);
				Label version = new Label();
				version.Font = new Font("Tahoma", 9f);
				version.Text = "Version " + typeof(SplashManager).Assembly.GetName().Version.ToString();
				version.TextAlign = ContentAlignment.MiddleCenter;
				version.SetBounds(0, 100, 360, 30);
				this.Controls.Add(name);
				this.Controls.Add(version);
				this.BackColor = Color.White;
				this.ClientSize = new Size(360, 180);
				this.FormBorderStyle = FormBorderStyle.FixedSingle;
				this.ControlBox = closeOnClick;
				this.MinimizeBox = false;
				this.MaximizeBox = false;
				this.ShowInTaskbar = false;
				this.StartPosition = FormStartPosition.CenterScreen;
				this.TopMost = true;
				this.Text = "About Evverio";
				if (closeOnClick)
				{
					this.Click += new EventHandler(SplashClicked);
					name.Click += new EventHandler(SplashClicked);
					version.Click += new EventHandler(SplashClicked);
				}
			}

			private void SplashClicked(object sender, EventArgs e)
			{
				CloseSplashScreen();
			}

			protected override void OnClosed(EventArgs e)
			{
				if (splash == this)
					splash = null;
				base.OnClosed(e);
			}
		}
	}
}
