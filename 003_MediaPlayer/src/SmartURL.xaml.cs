/*
 * Shows a web page in a WebView2 control for a track and blanks it again when the track stops. On
 * initialization the browser is bound to an environment whose user data lives in
 * Config.FullPathWebView2Cache, and the owning window's Closing event is hooked. Window closing,
 * unloading and Cleanup all clear the profile's browsing data. Start adds a time stamp to the
 * address as a query parameter, and it refreshes that stamp at most once every 15 minutes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using ValneZa.API;            
using ValneZa.Configuration;
using System.Windows.Interop;

namespace MediaPlayer;
/// <summary>
/// Interaction logic for SmartURL.xaml
/// </summary>
public partial class SmartURL : UserControl
{
	private DateTime dtLastUtc = DateTime.MinValue;
	/// <summary>
	/// Age after which Start computes a new stamp.
	/// </summary>
	private TimeSpan tsLast = new TimeSpan(0, 15, 0);

	private string sCacheValue = "";
	//--------------------------------------------------------------------------
	public SmartURL()
	{
		InitializeComponent();
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private async void UserControl_Initialized(object sender, EventArgs e)
	{
		try
		{
			string sCachePath = Config.FullPathWebView2Cache;
			//--------------------------------
			var environment = await CoreWebView2Environment.CreateAsync(null, sCachePath, null);
			// The environment is created first and then handed to the control; until this await
			// completes, webView2.CoreWebView2 is null.
			if (webView2 != null)
			{
				await webView2.EnsureCoreWebView2Async(environment);
			}

			Window.GetWindow(this).Closing += Window_Closing;
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	private async void Window_Closing(object? sender, CancelEventArgs e)
	{
		try
		{
			await ClearBrowserCache();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
	{
		try
		{
			await ClearBrowserCache();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public async Task Cleanup()
	{
		try
		{
			await ClearBrowserCache();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	async Task ClearBrowserCache()
	{
		try
		{
			// Clears the data of the profile this control uses; if the browser core does not exist
			// yet, the exception is caught and logged here.
			await webView2.CoreWebView2.Profile.ClearBrowsingDataAsync();
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	private void webView2_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
	{
		try
		{
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public void Start(PlayerTrack track)
	{
		try
		{
			// Example: the first Start, and any Start more than 15 minutes after the stamp was
			// last computed, takes a new value; Starts in between reuse it, so the address stays
			// the same.
			if ((sCacheValue == "") || (DateTime.UtcNow - dtLastUtc > tsLast))
			{
				sCacheValue = App.GetUTCToNearest15Minutes().ToString("yyyyMMddHHmm");
				dtLastUtc = DateTime.UtcNow;
			}

			string s = track.sMedia;
			// "?" begins a query and "&" extends one, so "page?id=1" becomes "page?id=1&" followed
			// by App.CacheName, "=" and the stamp.
			if (s.Contains("?"))
			{
				s += "&";
			}
			else
			{
				s += "?";
			}
			s += App.CacheName + "=" + sCacheValue;

			webView2.Source = new Uri(s);
			Visibility = Visibility.Visible;
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public void Stop()
	{
		try
		{
			Dispatcher.Invoke(() =>
			{
				// Navigating to about:blank unloads the current page before the control is hidden.
				webView2.Source = new Uri("about:blank");
			});
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}

		try
		{
			Dispatcher.Invoke(() =>
			{
				Visibility = Visibility.Collapsed;
			});
		}
		catch (Exception ex)
		{
			App.Log(ex.ToString());
		}
	}

}
