/*
 * Shows the current weather for one city at a time and keeps one cached Data record per city guid
 * in a list. Start finds or creates the city's record, makes it current, draws its labels and may
 * launch a fetch. A five-minute timer repeats that through Update, which starts a fetch only when
 * the record's last request is older than the shared interval and no fetch thread is pending. The
 * fetch reads JSON from a web API, copies the result into the record, stores the server's interval
 * under a mutex and redraws the labels on the UI thread.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MediaPlayer.Windows
{
	/// <summary>
	/// Interaction logic for SmartWeatherCurrent.xaml
	/// </summary>
	public partial class SmartWeatherCurrent : UserControl
	{
		/// <summary>
		/// Cleared only at the end of WeatherThread, and Update starts no fetch while it is
		/// non-null, so at most one fetch runs at a time.
		/// </summary>
		Thread? threadUpdate = null;
		bool bDebug = true;


		DispatcherTimer timer = new DispatcherTimer();


		const int WeatherMinutesDefault = 30;
		const int WeatherMinutesMinimum = 15;
		const int WeatherMinitesMaximum = 1440;
		/// <summary>
		/// A city is fetched again only once its last request is at least this old;
		/// RequestIntervalMinutes replaces it with the server's value, clamped to 15–1440 minutes.
		/// </summary>
		TimeSpan tsWeather = new TimeSpan(0, WeatherMinutesDefault, 0);
		ValneZa.Configuration.PlayerTrack.BackgroundMode background;

		/// <summary>
		/// The icon of the background now applied; SetLabel compares against it so that
		/// SetBackground runs only when the icon changes.
		/// </summary>
		string sIcon = "";

		DateTime dtLayoutUpdatedUtc = DateTime.MinValue;
		TimeSpan tsLayoutUpdated = new TimeSpan(0, 0, 10);

		/// <summary>
		/// Cache of Data records searched linearly by GetData; nothing here ever removes an entry.
		/// </summary>
		ArrayList al = new ArrayList();


		string sGuidCurrent = "";

		/// <summary>
		/// Named, so any process opening the same name shares it; it guards tsWeather between the
		/// UI thread and the fetch continuation.
		/// </summary>
		Mutex mutexInterval = new Mutex(false, "ValneZa.MediaPlayer.SmartWeatherCurrent.mutexInterval");
		int nMutexTimeout = 1000;


		public SmartWeatherCurrent()
		{
			InitializeComponent();

			labelCity.Text = "";
			labelTemp.Text = "";
			labelDate.Text = "";
			labelForecast.Text = "";
			labelAttribution.Content = "";

			if (labelAttribution.FontFamily.Source != App.FontFace)
			{
				labelAttribution.FontFamily = new FontFamily(App.FontFace);
			}
			labelAttribution.FontSize = App.AttributionFontSize;

			if (labelCity.FontFamily.Source != App.FontFace)
			{
				labelCity.FontFamily = new FontFamily(App.FontFace);
			}
			if (labelTemp.FontFamily.Source != App.FontFace)
			{
				labelTemp.FontFamily = new FontFamily(App.FontFace);
			}
			if (labelDate.FontFamily.Source != App.FontFace)
			{
				labelDate.FontFamily = new FontFamily(App.FontFace);
			}
			if (labelForecast.FontFamily.Source != App.FontFace)
			{
				labelForecast.FontFamily = new FontFamily(App.FontFace);
			}

			Resize();

			// 300000 ms is five minutes; because tsWeather is at least 15 minutes, most ticks only
			// redraw labels from the cache.
			timer.Interval = System.TimeSpan.FromMilliseconds(300000);
			timer.Tick += Timer_Tick;
		}


		public void Start(ValneZa.Configuration.PlayerTrack track)
		{
			try
			{
				// A cached record keeps its last request time, so restarting a city within the
				// interval shows cached values without a new request.
				Data d = GetData(track.sMedia);

				if (d == null)
				{
					d = new Data();
					d.sGuid = track.sMedia;
					d.sCity = track.sName;
					d.sLanguage = track.sLanguage;

					al.Add(d);
				}

				sGuidCurrent = track.sMedia;
				background = track.background;

				if (d != null)
				{
					Update(d);
				}
				else
				{
					App.Log("Fail to add city exception", EventLogEntryType.Error);
				}

				// Forced, because the control may still be hidden until Visibility is set below.
				SetBackground(true);

				timer.Start();
				Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}


		public void Stop()
		{
			try
			{
				timer.Stop();

				// Runs on the dispatcher, so Stop works when called from another thread.
				this.Dispatcher.Invoke(() =>
				{
					Visibility = Visibility.Hidden;
				});
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}


		public void Refresh()
		{
			// An unknown guid gives null, and Update then returns without doing anything.
			Data d = GetData(sGuidCurrent);
			Update(d);
		}


		private void Timer_Tick(object? sender, EventArgs? e)
		{
			try
			{
				Data d = GetData(sGuidCurrent);
				Update(d);
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}


		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			Resize();
		}


		private void UserControl_LayoutUpdated(object? sender, EventArgs? e)
		{
			if (!IsVisible)
			{
				return;
			}

			// Throttle number of times we call Resize()
			if (DateTime.UtcNow - dtLayoutUpdatedUtc < tsLayoutUpdated)
			{
				return;
			}
			dtLayoutUpdatedUtc = DateTime.UtcNow;

			Resize();
		}


		private void Resize()
		{
			try
			{
				double cx = (this.ActualWidth * App.MainWindowMarginCxPercent) / 100.0;
				double cy = (this.ActualHeight * App.MainWindowMarginCyPercent) / 100.0;
				border.BorderThickness = new Thickness(cx, cy, cx, cy);

				// Example with a 500 px canvas: city 0–100, temperature 100–350, date 350–385, and
				// a forecast band reusing the 20 percent at 400–500.
				double dHeightCity = (canvas.ActualHeight * 20) / 100.0;
				double dHeightTemp = (canvas.ActualHeight * 50) / 100.0;
				double dHeightDate = (canvas.ActualHeight * 7) / 100.0;

				Canvas.SetLeft(viewboxCity, 0);
				Canvas.SetTop(viewboxCity, 0);
				viewboxCity.Height = dHeightCity;
				viewboxCity.Width = canvas.ActualWidth;

				Canvas.SetLeft(viewboxTemp, 0);
				Canvas.SetTop(viewboxTemp, dHeightCity);
				viewboxTemp.Height = dHeightTemp;
				viewboxTemp.Width = canvas.ActualWidth;

				Canvas.SetLeft(viewboxDate, 0);
				Canvas.SetTop(viewboxDate, dHeightCity + dHeightTemp);
				viewboxDate.Height = dHeightDate;
				viewboxDate.Width = canvas.ActualWidth;

				Canvas.SetLeft(viewboxForecast, 0);
				Canvas.SetTop(viewboxForecast, canvas.ActualHeight - dHeightCity);
				viewboxForecast.Height = dHeightCity;
				viewboxForecast.Width = canvas.ActualWidth;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}


		private void SetFontSize()
		{
		}


		private void Update(Data d)
		{
			try
			{
				if (d == null)
				{
					return;
				}
	
				// Labels are drawn from the cache first, so the display refreshes even when no
				// fetch follows.
				SetLabel(d);


				// throttle
				if (DateTime.UtcNow - d.dtLastRequestUtc < tsWeather)
				{
					return;
				}
				if (threadUpdate != null)
				{
					return;
				}


				if (threadUpdate != null && threadUpdate.IsAlive)
				{
					return;
				}

				threadUpdate = new Thread(() => WeatherThread(d));
				threadUpdate.Start();
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}


		private async void WeatherThread(Data d)
		{
			try
			{
				if (d == null)
				{
					return;
				}


				string sUri = "https://api.mediaservice.example/api/media/GetWeatherCurrent";
				sUri += "?producttype=3";
				sUri += "&version=" + App.Version;
				sUri += "&cityguid=" + d.sGuid;
				sUri += "&language=" + d.sLanguage;


				// Stamped before the call, so a failed or slow request still delays the next
				// attempt by a full interval.
				d.dtLastRequestUtc = DateTime.UtcNow;

				using HttpClient client = new HttpClient();
				client.DefaultRequestHeaders.Add("User-Agent", App.UserAgent);
				using HttpResponseMessage response = await client.GetAsync(sUri);
				string responseContent = await response.Content.ReadAsStringAsync();


				if (!string.IsNullOrEmpty(responseContent))
				{
					ValneZa.API.WeatherCurrent? data = Newtonsoft.Json.JsonConvert.DeserializeObject<ValneZa.API.WeatherCurrent>(responseContent);
					if (data != null)
					{
						// Applied even when Result is false, so the server can slow retries for a
						// failed city.
						RequestIntervalMinutes = data.IntervalMinutes;

						if (data.Result)
						{
							d.dtLastSuccessUtc = DateTime.UtcNow;
							d.sCity = data.City;
							d.sForecast = data.Forecast;
							d.dCelsius = data.Current;
							d.sAttribution = data.Provider;
							d.dtProviderUtc = data.UTC;
							d.bInitialised = true;

							d.dtSunriseUtc = data.SunriseUtc;
							d.dtSunsetUtc = data.SunsetUtc;
							d.sIcon = data.Icon;
							d.nTimezoneMinutes = data.TimezoneMinutes;
						}
					}

					// Runs for any non-empty body; until the first success bInitialised stays
					// false and the city label stays blank.
					SetLabel(d);
				}
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}

			// Reached after exceptions too. Because the method is async void, the thread ends at
			// its first await and this line runs later on a continuation; until then threadUpdate
			// stays set and blocks new fetches.
			threadUpdate = null;
		}


		private delegate void SetLabelDelegate(string sCity, string sTemp, string sCondition, string sAttribution, string sDate);
		private void SetLabel(Data d)
		{
			try
			{
				if (d == null)
				{
					return;
				}

				// Marshalled because this is called both from the UI thread and from the fetch
				// continuation.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					if (d.bInitialised)
					{
						labelCity.Text = d.sCity;
						labelTemp.Text = App.Temperature(d.dCelsius, 1);
						labelDate.Text = d.Date;
						labelForecast.Text = ValneZa.Lib.Strings.SentenceCase(d.sForecast);
						labelAttribution.Content = d.sAttribution;

						if (d.sIcon != sIcon)
						{
							sIcon = d.sIcon;
							SetBackground();
						}
					}
					else
					{
						labelCity.Text = "";
					}
				}));
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}


		/// <summary>
		/// Returns null when the guid is absent or the search throws.
		/// </summary>
		private Data? GetData(string sGuid)
		{
			try
			{
				if (al == null)
				{
					return null;
				}

				for (int i = 0; i < al.Count; i++)
				{
					Data? d = (Data?)al[i];
					if (d != null && d.sGuid == sGuid)
					{
						return d;
					}
				}
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}

			return null;
		}


		private class Data
		{
			public bool bInitialised = false;

			public decimal dCelsius { get; set; }
			public DateTime dtProviderUtc { get; set; }
			public DateTime dtLastRequestUtc { get; set; }
			public DateTime dtLastSuccessUtc { get; set; }

			public DateTime dtSunriseUtc { get; set; }
			public DateTime dtSunsetUtc { get; set; }

			public int nTimezoneMinutes { get; set; }

			public string Date
			{
				get
				{
					// Example: with nTimezoneMinutes 120, provider time 22:30 UTC becomes 00:30 on
					// the next day; if local now is that same day, only the time is shown,
					// otherwise the date is shown as well, formatted by the current culture.
					DateTime dt = dtProviderUtc.AddMinutes(nTimezoneMinutes);
					string s = "";
					
					DateTime dtNow = DateTime.UtcNow.AddMinutes(nTimezoneMinutes);
					if (dtNow.Date == dt.Date)
					{
						s = dt.ToShortTimeString();
					}
					else
					{
						s = dt.ToShortDateString() + " " + dt.ToShortTimeString();
					}
 
					return "@ " + s;
				}
			}

			public string sCity { get; set; } = "";
			public string sLanguage { get; set; } = "";
			public string sForecast { get; set; } = "";
			public string sAttribution { get; set; } = "";
			public string sGuid { get; set; } = "";
			public string sIcon { get; set; } = "";
		}


		void mediaElement_OnMediaEnded(object sender, RoutedEventArgs e)
		{
			((MediaElement)sender).Position = System.TimeSpan.FromSeconds(0);
		}
		void media_MediaOpened(object sender, System.Windows.RoutedEventArgs e)
		{
		}
		void media_MediaFailed(object sender, ExceptionRoutedEventArgs e)
		{
			App.Log("SmartWeatherCurrent media_MediaFailed", EventLogEntryType.Error, true, true);
		}


		private void SetBackground(bool bForce = false)
		{
			// Skipped while hidden unless forced, so a hidden control does not replace the
			// fullscreen background.
			if (!IsVisible && !bForce)
			{
				return;
			}

			if (background == ValneZa.Configuration.PlayerTrack.BackgroundMode.None)
			{
				App.SetFullscreenBackgroundBrush(Brushes.Black);
				return;
			}

			// An empty name means no media exists for this icon, and the background falls back to
			// black.
			string sFile = App.GetWeatherBackground(sIcon);
			if (sFile != "")
			{
				App.SetFullscreenBackgroundMedia(sFile);
			}
			else
			{
				App.SetFullscreenBackgroundBrush(Brushes.Black);
			}
		}


		int RequestIntervalMinutes
		{
			get
			{
				int nInterval = WeatherMinutesDefault;

				// If the mutex is not obtained within a second, the default of 30 minutes is
				// returned instead of the stored value.
				if (mutexInterval.WaitOne(nMutexTimeout, false))
				{
					try
					{
						nInterval = (int)tsWeather.TotalMinutes;
					}
					catch (Exception ex)
					{
						App.Log(ex.ToString(), EventLogEntryType.Error);
					}

					mutexInterval.ReleaseMutex();
				}

				return nInterval;
			}
			set
			{
				// On timeout the new value is dropped and the old interval stays.
				if (mutexInterval.WaitOne(nMutexTimeout, false))
				{
					try
					{
						// Clamp examples: 5 becomes 15, 2000 becomes 1440, and 60 stays 60.
						int n = Math.Min(value, WeatherMinitesMaximum);
						n = Math.Max(n, WeatherMinutesMinimum);

						tsWeather = new TimeSpan(0, n, 0);
					}
					catch (Exception ex)
					{
						App.Log(ex.ToString(), EventLogEntryType.Error);
					}

					mutexInterval.ReleaseMutex();
				}
			}
		}
	}
}
