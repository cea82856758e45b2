/*
 * Runs a splash window on its own background STA thread so it keeps drawing while the caller's
 * thread starts up. CreateInstance makes one shared instance. Callers then push registration text,
 * functionality and progress through SetInfo, and the splash thread polls these fields every 20 ms
 * and copies them into the window. Close only sets a flag; the polling loop sees it, closes the
 * window on the thread that owns it, and the thread ends. A trial dialog, when requested, runs on
 * the caller's thread, after which the splash loop hides and reshows its window once.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;


namespace Ralvenor.Library
{
	public class RalvenorSplasher
	{
		private static RalvenorSplasher instance;
		/// <summary>
		/// Written by caller threads and read by the polling loop in ShowSplash without a lock; the
		/// loop takes whatever value is current on its next pass.
		/// </summary>
		private bool exitSplash;
		private int progress;
		private static Uri imageUri;
		private RalvenorSplashWindow splashWindow;
		private Thread splashThread;
		private string registeredFor = "";
		private string functionality = "";
		private bool hideAndShow;
		private string trialExpireText = "";
		private string trialLicenseText = "";
		/// <summary>
		/// Protected so only CreateInstance makes the shared instance. WPF windows need an STA
		/// thread, and a background thread does not keep the process alive if Close is never
		/// called.
		/// </summary>
		protected RalvenorSplasher()
		{
			// Start the seperate thread that will be the owner of the Splash screen
			splashThread = new Thread(new ThreadStart(ShowSplash));
			splashThread.IsBackground = true;
			splashThread.SetApartmentState(ApartmentState.STA);
			splashThread.Start();
			Thread.Sleep(100);
		}

		/// <summary>
		/// imageUri is assigned on every call, but ShowSplash reads it only when the thread starts,
		/// so a later call with another URI returns the existing instance and leaves the image
		/// unchanged. After Close the instance stays set, so a later call returns the closed
		/// splasher.
		/// </summary>
		public static RalvenorSplasher CreateInstance(Uri splashImageUri)
		{
			imageUri = splashImageUri;
			if (instance == null)
			{
				instance = new RalvenorSplasher();
			}
			return instance;
		}

		public static RalvenorSplasher Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The trial dialog runs modally on the caller's thread, so this call blocks until the user
		/// closes it. Its texts come from SetLicenseTrialText and stay empty strings unless that
		/// was called first. Setting hideAndShow afterwards makes the splash loop hide and reshow
		/// its window once.
		/// </summary>
		public void SetInfo(string registeredFor, string functionality, int progress, bool showTrialWindow)
		{
			if (showTrialWindow)
			{
				RalvenorSplashTrialWindow trialWindow = new RalvenorSplashTrialWindow();
				trialWindow.TrialText = trialExpireText;
				trialWindow.TrialLicense = trialLicenseText;
				trialWindow.ShowDialog();
				hideAndShow = true;
			}

			this.registeredFor = registeredFor;
			this.functionality = functionality;
			this.progress = progress;
		}

		public void SetInfo(int progress)
		{
			this.progress = progress;
		}

		public void SetLicenseTrialText(string licenseText, string trialText)
		{
			trialLicenseText = licenseText;
			trialExpireText = trialText;
		}

		/// <summary>
		/// The window is created, loaded and shown here so this thread owns it; every later access,
		/// including the final Close, happens inside this loop.
		/// </summary>
		private void ShowSplash()
		{
			splashWindow = new RalvenorSplashWindow();
			BitmapImage splashImage = new BitmapImage(imageUri);
			splashWindow.LoadImage(splashImage);
			splashWindow.Show();
			while (!exitSplash)
			{
				if (hideAndShow) 
				{
					splashWindow.Visibility = System.Windows.Visibility.Hidden;
					splashWindow.Visibility = System.Windows.Visibility.Visible;
					hideAndShow = false;
				}
				splashWindow.SetInfo(registeredFor, functionality, progress);
				Thread.Sleep(20);
			}
			splashWindow.Close();
			splashWindow = null;
		}

		private void CloseSplash()
		{
			exitSplash = true;
		}

		/// <summary>
		/// Does nothing when no instance exists; otherwise the window closes within one loop pass
		/// of about 20 ms, and this call returns without waiting for it.
		/// </summary>
		public static void Close()
		{
			if (instance != null)
			{
				instance.CloseSplash();
			}
		}
	}
}
