/*
 * Shows one still image, either a file from the configured media folder or an application
 * resource, and hides it between tracks. Start remembers the last name and subtype, so starting
 * again with the same media keeps the image already shown. The bSingleImage flag decides whether
 * Stop releases the image, and it is cleared once a second, different image follows a first. Files
 * are decoded off the UI thread and handed back frozen, and a size change reapplies a side margin
 * for the track type recorded by the PlayerTrack overload.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

using ValneZa.Configuration;

using ValneZa.MediaLib;

namespace MediaPlayer
{
	/// <summary>
	/// Interaction logic for SmartQRCODE.xaml
	/// </summary>
	public partial class SmartQRCode : UserControl
	{
		private bool bDebug = false;
		//--------------------------------------------------------------------------
		private const string NoImagePlaceHolder = "nothingtoseehere";
		/// <summary>
		/// Starts as the placeholder, so the first Start with a real name loads it.
		/// </summary>
		private string sLastMedia = NoImagePlaceHolder;
		/// <summary>
		/// Stays true until a different image replaces one already loaded; while it is true, Stop
		/// leaves the image in place and a repeated Start of the same name does not reload it.
		/// </summary>
		private bool bSingleImage = true;

		//--------------------------------------------------------------------------
		private int nLastSubType = 0;
		/// <summary>
		/// Set only by the PlayerTrack overload; the string overload keeps the previous value,
		/// which Resize reads.
		/// </summary>
		private Track.Type type;

		//--------------------------------------------------------------------------
		public SmartQRCode()
		{
			InitializeComponent();

			Unloaded += SmartQRCode_Unloaded;
		}

		//--------------------------------------------------------------------------
		public void SmartQRCode_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				image.Source = null;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}
		}

		//--------------------------------------------------------------------------
		public void Start(PlayerTrack track)
		{
			try
			{
				type = track.type;
				Start(track.Play, track.nSubType);
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}
		}

		//--------------------------------------------------------------------------
		public void Start(string s, int nSubType = 0)
		{
			try
			{
				// Reloading happens only when the file name or subtype differs from what is shown,
				// so repeated starts with the same media keep the current image until Stop releases
				// it.
				if ((s != sLastMedia) || (nSubType != nLastSubType))
				{
					// Example: the very first Start finds the placeholder here and keeps
					// bSingleImage true; starting "b" after "a" finds "a" and clears it.
					if (sLastMedia != NoImagePlaceHolder)
					{
						bSingleImage = false;
					}

					// With an empty name nothing loads and the remembered name stays, but the
					// control is still made visible below.
					if (!string.IsNullOrEmpty(s))
					{
						string imagePath = System.IO.Path.Combine(Config.FullPathMedia, s);
						// Subtype 0 reads a file asynchronously, so the image appears later; any
						// other subtype treats the name as a path under the application's
						// Resources and sets it at once.
						if (nSubType == 0)
						{
							LoadImageInBackground(imagePath);
						}
						else
						{
							BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/" + s, UriKind.Absolute));

							image.Source = bitmapImage;
						};
						sLastMedia = s;
						nLastSubType = nSubType;
					}
				}
				App.SetFullscreenBackgroundMedia("gradient-2.jpg");

				Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}
		}

		//--------------------------------------------------------------------------
		public void Stop()
		{
			try
			{
				if (!bSingleImage)
				{
					image.Source = null;
					// The next Start loads it again, even under the same name.
					sLastMedia = NoImagePlaceHolder;
				}
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}

			//-------------------
			//-------------------
			//-------------------
			try
			{
				Visibility = Visibility.Collapsed;
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}
		}

		//--------------------------------------------------------------------------
		//--------------------------------------------------------------------------
		async void LoadImageInBackground(string imagePath)
		{
			//-------------------
			try
			{
				var croppedImage = await Task.Run(() =>
				{
					if (System.IO.File.Exists(imagePath))
					{
						BitmapImage originalImage = new BitmapImage();
						originalImage.BeginInit();
						// A zero height, as before the first layout, leaves decoding at the
						// image's own size, since WPF treats 0 as no scaling.
						originalImage.DecodePixelHeight = (int)this.ActualHeight;
						originalImage.UriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);
						originalImage.CacheOption = BitmapCacheOption.OnLoad; // Load the full image
						originalImage.EndInit();
						originalImage.Freeze(); // Freeze to allow cross-thread access

						return originalImage;
					}
					// A missing file yields null, and whatever image is already shown stays.
					return null;
				});

				this.Dispatcher.Invoke(() =>
				{
					if (croppedImage != null)
					{
						image.Source = croppedImage;
					}
				});
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}
		}

		//--------------------------------------------------------------------------
		void Resize()
		{
			try
			{
				if (type == Track.Type.Play_mp4_qr_smart_mod4)
				{
					// Example: a portrait control 1080 wide uses 10 percent, a uniform 108-pixel
					// border on every side; landscape uses 5 percent.
					double percent = 5; // % width of left-right margin
					if (App.IsPortraitScreen)
					{
						percent = 10;
					}
					double cx = (this.ActualWidth * percent) / 100;

					border.BorderThickness = new Thickness(cx);
				}
			}
			catch (Exception ex)
			{
				App.Log(ex.ToString());
			}
		}

		//--------------------------------------------------------------------------
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			Resize();
		}

		private void UserControl_LayoutUpdated(object sender, EventArgs e)
		{

		}
	}
}
