/*
 * Asks the update service at App.RootAPI whether a newer build exists and lets the user download
 * it. Construction starts the check on a new thread, and its answer is passed to the UI thread,
 * which shows the version and enables Download. Downloading saves the file to the user's Downloads
 * folder while a timer cycles the progress bar. On success, the Open Folder button is enabled and
 * a download count is posted back to the service. Opening the folder closes the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace MediaPlayer.Windows;

/// <summary>
/// Interaction logic for CheckForUpdate.xaml
/// </summary>
public partial class CheckForUpdate : Window
{
	private Thread? threadUpdate = null;
	private string sURL = "";
	/// <summary>
	/// Top value of the progress bar; the timer wraps back to 0 after reaching it.
	/// </summary>
	private int ProgressMax = 5;
    private string sVersion = "";

	DispatcherTimer timer = new();
	//--------------------------------------------------------------------------
	public CheckForUpdate()
	{
		InitializeComponent();
		try
		{
			timer.Interval = TimeSpan.FromMilliseconds(250);
			timer.Tick += Timer_Tick;

			// The check starts from the constructor, as soon as the window is created.
			Check();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private void Timer_Tick(object? sender, EventArgs e)
	{
		try
		{
			// Example: at the 250 ms interval the bar steps 0, 1, up to 5 and then back to 0, a
			// 1.5-second cycle that shows activity rather than real progress.
			if (progressBar1.Value == ProgressMax)
			{
				progressBar1.Value = 0;
			}
			else
			{
				progressBar1.Value += 1;
			}
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public void Check()
	{
		try
		{
			threadUpdate = new(() => { CheckNow(); });
			threadUpdate.Start();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	async void CheckNow()
	{
        try
        {
            // The query carries the DigitalSignage product type as its integer value and the
            // running version.
            string uri = App.RootAPI + "/api/install/GetUpdateAvailable";
            uri += "?ProductNameType=" + ((int)ValneZa.API.Download.Type.DigitalSignage).ToString();
            uri += "&version=" + App.Version;
            using var httpClient = new HttpClient { DefaultRequestHeaders = { { "User-Agent", App.UserAgent } } };

            using HttpResponseMessage response = await httpClient.GetAsync(uri);

            string resultString = await response.Content.ReadAsStringAsync();
            bool bAvailable = false;
            // A local copy, assigned to the field only inside the UI-thread callback below.
            string sURL = "";
            if (resultString != null)
            {
                // The body is read as one Download object; Result tells whether an update exists,
                // and Version and URL describe it.
                var download = Newtonsoft.Json.JsonConvert.DeserializeObject<ValneZa.API.Download>(resultString);

                if (download != null)
                {
                    bAvailable = download.Result;
                    this.sVersion = download.Version;
                    sURL = download.URL;
                }
            }

            // CheckNow runs off the UI thread, so the label and buttons are changed through
            // Dispatcher.Invoke.
            Dispatcher.Invoke(() =>
            {
                if (bAvailable)
                {
                    label1.Content = "Version " + this.sVersion + " is available";

                    buttonDownload.IsEnabled = true;
                    this.sURL = sURL;
                }
                else
                {
                    label1.Content = "No update is available, please check again later.";
                }
            });
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private void DownloadButton_Click(object sender, RoutedEventArgs e)
	{
        try
        {
			timer.Start();
			progressBar1.Value = 0;
			progressBar1.Minimum = 0;
			progressBar1.Maximum = ProgressMax;
			progressBar1.Visibility = Visibility.Visible;


			// The saved file takes its name from the last segment of the download address and goes
			// into Downloads under the user profile.
			string sFilename = System.IO.Path.GetFileName(this.sURL);
			string path2Filename = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads", sFilename);
			using (WebClient client = new())
			{
				client.DownloadFileCompleted += Client_DownloadFileCompleted;
				client.DownloadFileAsync(new Uri(this.sURL), path2Filename);

				// Disabled while the transfer runs so it cannot start twice; the completion
				// handler enables it again only on error.
				buttonDownload.IsEnabled = false;
			}
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private void Client_DownloadFileCompleted(object? sender, AsyncCompletedEventArgs e)
	{
		try
		{
			timer.Stop();

			// The bar is set to full and then hidden.
			progressBar1.Value = ProgressMax - 0;
			progressBar1.Visibility = Visibility.Hidden;
			// A failed download is logged and may be tried again; it opens no folder and is not counted.
			if (e.Error != null)
			{
				App.Log(e.Error.ToString());
				buttonDownload.IsEnabled = true;
				return;
			}
			// Only a successful download enables opening the folder.
			buttonOpenFolder.IsEnabled = true;

			//-------------------------------
			UpdateDownloadCount();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	void UpdateDownloadCount()
	{
		try
		{
			string url = App.RootAPI + "/api/install/Download";
			// Posts the downloaded version and product type as JSON; UploadString blocks until the
			// server answers, and any failure is only logged.
			var o = new ValneZa.API.Download() { Version = sVersion, ProductNameType = ValneZa.API.Download.Type.DigitalSignage };
			string post_data = Newtonsoft.Json.JsonConvert.SerializeObject(o);

			WebClient W = new();
			W.UploadString(url, "POST", post_data);
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private void FolderButton_Click(object sender, RoutedEventArgs e)
	{
        try
        {
			string path2Filename = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
			// UseShellExecute lets the shell open the folder path in its file browser.
			Process.Start(new ProcessStartInfo() { FileName = path2Filename, UseShellExecute = true });

			Close();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}
}
