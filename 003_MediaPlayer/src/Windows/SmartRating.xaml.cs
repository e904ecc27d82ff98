/*
 * Shows a full-screen prompt with three or five clickable rating images. A vote posts the chosen
 * score as JSON to a web service, then shows a thank-you view with a progress bar for a set number
 * of seconds before returning to the vote view. Start rebuilds the images only when the track's
 * settings change. Each vote extends the time Done waits before it reports true. A DispatcherTimer
 * ticking every 500 ms drives the thank-you countdown, and either Stop or the final tick calls
 * Restore to switch back to the vote view.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using ValneZa.API;
using ValneZa.Configuration;

namespace MediaPlayer.Windows
{
	/// <summary>
	/// Interaction logic for SmartRating.xaml
	/// </summary>
	public partial class SmartRating : UserControl
	{
		#region Constructors

		public SmartRating()
		{
			InitializeComponent();
			// Ticks every 500 ms give two ticks per second, which is why rating_MouseDown sets the
			// progress maximum to twice the thank-you seconds.
			timer.Interval = TimeSpan.FromMilliseconds(500);
			timer.Tick += Timer_Tick;

		}
		#endregion

		#region Variables

		bool bDebug = false;

		/// <summary>
		/// Current layout, compared with the track's subtype in Start to decide whether the images
		/// must be rebuilt.
		/// </summary>
		Rating.Type type = Rating.Type.None;

		/// <summary>
		/// Each holds the image created for one slot; in Three mode only rating1, rating3 and
		/// rating5 are set and the others stay null.
		/// </summary>
		Image rating1, rating2, rating3, rating4, rating5;

		DispatcherTimer timer = new DispatcherTimer();
		private const int ThankyouSecondsDefault = 15;
		/// <summary>
		/// Thank-you display length in seconds; Done also multiplies it by the vote count.
		/// </summary>
		private int nThankyouSeconds = ThankyouSecondsDefault;
		/// <summary>
		/// dtStartUtc and nDuration, set in Start, together with nThankyouCount give Done its
		/// deadline; dtThankYouUtc marks the last vote for Timer_Tick.
		/// </summary>
		DateTime dtStartUtc = DateTime.MinValue;
		DateTime dtThankYouUtc = DateTime.MinValue;
		int nDuration = 0;
		int nThankyouCount = 0;

		//Locking
		private Mutex mutex = new Mutex(false, "ValneZa.MediaPlayer.SmartRating.WPF");
		/// <summary>
		/// Done waits up to this many milliseconds for the named mutex, which any process using the
		/// same name shares; on timeout Done reports false.
		/// </summary>
		int nMutexTimeout = 1000;
		#endregion

		#region Public methods

		public void Start(PlayerTrack track)
		{
			try
            {
				// Defaults are written onto the track itself before the comparison below, so a
				// zero interval compares as 15.
				if (track.nInterval == 0)
				{
					track.nInterval = ThankyouSecondsDefault;
                }

                if (track.sTitle.Trim() == "")
                {
					track.sTitle = "How did we do today?";
                }

				if (track.sSubTitle.Trim() == "")
				{
					track.sSubTitle = "Thanks for your feedback.";
				}

				nDuration = track.Duration;
				dtStartUtc = DateTime.UtcNow;
				// Each Start resets the vote count, so Done's extra time counts only votes made
				// since this call.
				nThankyouCount = 0;

				// Rebuild only when the subtype, title, subtitle or interval differs from what is
				// on screen; otherwise the existing images and colors are kept and only the timing
				// fields above are reset.
				if (((int)type != track.nSubType) ||
					(label != null && label.Content != null && label.Content.ToString() != track.sTitle) ||
					(labelThanks != null && labelThanks.Content != null && labelThanks.Content.ToString() != track.sSubTitle) ||
					(track.nInterval != nThankyouSeconds))
                {
					CleanupOld();

					nThankyouSeconds = track.nInterval;

					type = (Rating.Type)track.nSubType;

					label.Content = track.sTitle;
					label.Foreground = new SolidColorBrush(App.ToMediaColor(track.Foreground));

                    labelThanks.Content = track.sSubTitle;
                    labelThanks.Foreground = new SolidColorBrush(App.ToMediaColor(track.Foreground));
                    
					this.Background = new SolidColorBrush(App.ToMediaColor(track.Background));
					// Images are created in descending score order, so the leftmost shows the best
					// rating; in Three mode the names carry 3, 2, 1 rather than 5, 3, 1. Any other
					// type leaves the grid empty after CleanupOld.
					switch (type)
					{
						case Rating.Type.Three:
							{
								uniformGrid.Columns = 3;
								uniformGrid.Rows = 1;
								rating1 = LoadImage(3, "rating5of5.png");
								rating3 = LoadImage(2, "rating3of5.png");
								rating5 = LoadImage(1, "rating1of5.png");
							}
							break;
						case Rating.Type.Five:
							{
								uniformGrid.Columns = 5;
								uniformGrid.Rows = 1;
								rating1 = LoadImage(5, "rating5of5.png");
								rating2 = LoadImage(4, "rating4of5.png");
								rating3 = LoadImage(3, "rating3of5.png");
								rating4 = LoadImage(2, "rating2of5.png");
								rating5 = LoadImage(1, "rating1of5.png");
							}
							break;
					}

					Resize();
				}

				App.SetFullscreenBackgroundBrush(this.Background);
				this.Visibility = Visibility.Visible;
			}
			catch(Exception ex)
            {
				App.Log(ex.ToString(), EventLogEntryType.Error);
            }
		}

		public void Stop()
		{
			try
			{
				timer.Stop();

				Restore();

				// The visibility change runs on the UI thread through the dispatcher.
				this.Dispatcher.Invoke(() =>
				{
					this.Visibility = Visibility.Hidden;
				});
			}
			catch (Exception ex)
			{
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Each step has its own try, so one failure does not stop the remaining handlers from
		/// being detached or the grid from being cleared.
		/// </summary>
		private void CleanupOld()
		{
			try
			{
				if (rating1 != null) rating1.MouseDown -= rating_MouseDown;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
			try
			{
				if (rating2 != null) rating2.MouseDown -= rating_MouseDown;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
			try
			{
				if (rating3 != null) rating3.MouseDown -= rating_MouseDown;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
			try
			{
				if (rating4 != null) rating4.MouseDown -= rating_MouseDown;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
			try
			{
				if (rating5 != null) rating5.MouseDown -= rating_MouseDown;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}

			try
			{
				uniformGrid.Children.Clear();
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}

			try
			{
				rating1 = null;
				rating2 = null;
				rating3 = null;
				rating4 = null;
				rating5 = null;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}

		private void LoadImage(Image image, string resource)
		{
			var bitmap = new BitmapImage(new System.Uri(@"pack://application:,,,/Resources/" + resource, UriKind.Absolute));
			image.Source = bitmap;
			image.Visibility = Visibility.Visible;
		}

		private Image LoadImage(int nNumber, string resource)
		{
			try
			{
				var bitmap = new BitmapImage(new System.Uri(@"pack://application:,,,/Resources/" + resource, UriKind.Absolute));
				System.Windows.Controls.Image image = new System.Windows.Controls.Image();
				image.Source = bitmap;
				image.Stretch = Stretch.Uniform;
				image.MouseDown += rating_MouseDown;
				// The name encodes the score that rating_MouseDown reads back after the
				// six-character prefix.
				image.Name = "rating" + nNumber.ToString();
				uniformGrid.Children.Add(image);
				return image;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
			// On failure nothing is added to the grid and the slot field is left null, which
			// CleanupOld tolerates.
			return null;
		}

		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			Resize();
        }

		private void UserControl_LayoutUpdated(object sender, EventArgs e)
		{
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
		}

		private void Resize()
		{
			try
			{
				// Before the first layout pass the width is zero, so sizing is skipped;
				// SizeChanged calls this again once the control has a size.
				if (this.ActualWidth == 0) return;

				App.CalcSize(label, 0.7f, true, false, 0, 0);
				App.CalcSize(labelThanks, 0.7f, true, false, this.ActualWidth, this.ActualHeight);

				double nMargins = 10;

                // Each side border is 10% of the width; for example, a width of 1920 px gives 192
                // px on the left and 192 px on the right.
                double nWidth = (this.ActualWidth * nMargins) / 100;

				border.BorderThickness = new Thickness(nWidth, 0, nWidth, 0);
			}
			catch (Exception ex)
			{
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
		}

		private async void rating_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Each vote adds one thank-you interval to the total that Done waits for.
				nThankyouCount++;

				App.CalcSize(labelThanks, 0.7f, true, false, this.ActualWidth, this.ActualHeight);

				gridVote.Visibility = Visibility.Hidden;
				gridThanks.Visibility = Visibility.Visible;

				dtThankYouUtc = DateTime.UtcNow;

                // The thank-you view and the timer start before the request is sent, so the
                // countdown does not wait on the network.
                progress.Width = this.ActualWidth / 2;
                progress.Value = 0;
				progress.Minimum = 0;
				progress.Maximum = nThankyouSeconds * 2;
				timer.Start();

                int nRating = 0;
                // Strips the six-character prefix, so an image named rating4 gives 4; if parsing
                // fails the value stays 0.
                int.TryParse(((Image)sender).Name.Substring(6), out nRating);

				string url = "https://api.player-service.example/api/update/Rating";
				// The payload carries the layout type, the two serials from App and the score.
				var data = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new Rating { type = type, comSerial = App.ComSerial, plaSerial = App.PlaSerial, value = nRating }), Encoding.UTF8, "application/json");
				using (var client = new System.Net.Http.HttpClient())
				{
					// Request failures are logged here; any other exception reaches the outer
					// catch.
					try
					{
						client.DefaultRequestHeaders.Add("User-Agent", App.UserAgent);

						var response = await client.PostAsync(url, data);

						if (response.IsSuccessStatusCode)
						{
							string result = await response.Content.ReadAsStringAsync();
						}
				    }
				    catch (System.Net.Http.HttpRequestException ex)
				    {
				        App.Log(ex.ToString(), EventLogEntryType.Error);
				    }
				}
			}
			catch (Exception ex)
			{
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
		}

		private void Timer_Tick(object? sender, EventArgs e)
		{
			try
			{
				// The bar advances one step per tick and reaches its maximum after about the
				// thank-you seconds.
				progress.Value++;

				// The end is decided by wall-clock time since the vote, not by the tick count.
				TimeSpan span = DateTime.UtcNow - dtThankYouUtc;
                if (span.TotalSeconds < nThankyouSeconds)
				{
					return;
				}
				timer.Stop();

				Restore();
			}
			catch (Exception ex)
			{
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
		}

		/// <summary>
		/// Returns to the vote view; it is called both from Stop and when the countdown ends.
		/// </summary>
		private void Restore()
		{
			try
			{
				this.Dispatcher.Invoke(() =>
				{
					gridVote.Visibility = Visibility.Visible;
					gridThanks.Visibility = Visibility.Hidden;
				});
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString(), EventLogEntryType.Error);
			}
		}
		#endregion

		#region Properties
		public bool Done
		{
			get
			{
				bool bDone = false;

				if (mutex.WaitOne(nMutexTimeout, false))
				{
					try
					{
						TimeSpan span = DateTime.UtcNow - dtStartUtc;
						// Example: a 60 second track with two votes and a 15 second interval is
						// done 60 + 2 × 15 = 90 seconds after Start.
						int nTotal = nDuration + nThankyouCount * nThankyouSeconds; 
                        if (span.TotalSeconds >= nTotal)
						{
							bDone = true;
						}
					}
					catch (Exception ex)
					{
						App.Log(ex.ToString(), EventLogEntryType.Error);
					}

					mutex.ReleaseMutex();
				}

				return bDone;
			}
		}
		#endregion
	}
}
