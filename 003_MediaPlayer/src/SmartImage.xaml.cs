/*
 * Shows one still image, either decoded on a worker thread from a file in the media folder or
 * taken from a packed application resource. Start remembers the last name and subtype and reloads
 * only when one of them changes. Until a second distinct image has been started, the first image
 * stays loaded across Stop and Start. After that, Stop releases the image and forgets the name, so
 * the next Start reloads it. Unloading the control always drops the image source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValneZa.Configuration;


/*---------------------------------------------------------------------------*/
namespace MediaPlayer
{
    #region SmartImage
    public partial class SmartImage : UserControl
    {
        #region Define

        #endregion Define

        #region Vairables
        /// <summary>
        /// Value of sLastMedia meaning no image is held; a name that differs from it loads.
        /// </summary>
        private const string NoImagePlaceHolder = "nothingtoseehere";
        private bool bDebug = false;

        private string sLastMedia = NoImagePlaceHolder;
        private int nLastSubType = 0;
        /// <summary>
        /// Stays true while only one image has been loaded. The first name or subtype change after
        /// an image was loaded sets it false, nothing sets it back, and from then on Stop releases
        /// the image.
        /// </summary>
        private bool bSingleImage = true;
        #endregion Variables

        public SmartImage()
        {
            InitializeComponent ();
            this.Unloaded += SmartImage_Unloaded;
        } // public SmartImage()

        public void SmartImage_Unloaded (object sender, RoutedEventArgs e)
        {
            try
            {
                this.image.Source = null;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void SmartImage_Unloaded ()

        public void Start (PlayerTrack track)
        {
            try
            {
                App.SetFullscreenBackgroundBrush (Brushes.Black);
                Start (track.Play, track.nSubType);
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Start (PlayerTrack track)

        /// <summary>
        /// A repeated call with the same name and subtype only makes the control visible and does
        /// not reload, unless Stop released the image. SubType 0 loads from the media folder; any
        /// other value loads a packed application resource.
        /// </summary>
        public void Start (string s, int nSubType = 0)
        {
            try
            {
                // Example: Start("a.jpg") loads, a second Start("a.jpg") only shows it, and
                // Start("b.jpg") loads and turns bSingleImage false.
                if (s != this.sLastMedia || nSubType != this.nLastSubType)
                {
                    if (this.sLastMedia != NoImagePlaceHolder)
                    {
                        this.bSingleImage = false;
                    }

                    // An empty name loads nothing and leaves the last name as it was; only
                    // visibility changes.
                    if (!string.IsNullOrEmpty (s))
                    {
                        string sPath = System.IO.Path.Combine (Config.FullPathMedia, s);

                        if (nSubType == 0)
                        {
                            LoadImageInBackground (sPath);
                        }
                        else
                        {
                            // The resource is loaded on the UI thread from the application's
                            // Resources folder, while subtype 0 decodes from disk in the
                            // background.
                            var src = new BitmapImage (new Uri ("pack://application:,,,/Resources/" + s, UriKind.Absolute));
                            this.image.Source = src;
                        }

                        this.sLastMedia = s;
                        this.nLastSubType = nSubType;
                    }
                }

                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Start (string s)

        public void Stop ()
        {
            try
            {
                if (!this.bSingleImage)
                {
                    this.image.Source = null;
                    // The next Start loads it again, even under the same name.
                    this.sLastMedia = NoImagePlaceHolder;
                }
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
            try
            {
                this.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Stop ()

        private async void LoadImageInBackground (string imagePath)
        {
            try
            {
                // ActualHeight is read on the UI thread before Task.Run, because the worker must
                // not touch the control. Decoding at this height limits the bitmap to the height
                // shown, and a height of 0 before layout leaves the image at its own size.
                int nDecodeHeight = (int)this.ActualHeight;
                BitmapImage? bitmapImage = await Task.Run (() =>
                {
                    if (File.Exists (imagePath))
                    {
                        var bitmap = new BitmapImage ();
                        bitmap.BeginInit ();
                        bitmap.DecodePixelHeight = nDecodeHeight;

                        bitmap.UriSource = new Uri (imagePath, UriKind.RelativeOrAbsolute);
                        // OnLoad reads the whole file during EndInit, so the file is not held open
                        // after loading.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit ();

                        bitmap.Freeze (); // Freeze to make it cross-thread accessible
                        return bitmap;
                    }
                    // A missing file returns null, and the image already shown stays on screen.
                    return null;
                });

                Dispatcher.Invoke (() =>
                {
                    if (bitmapImage != null) image.Source = bitmapImage;
                });
            }
            catch (Exception e)
            {
                App.Log (e.ToString (), EventLogEntryType.Error);
            }
        } // private async void LoadImageInBackground (string imagePath)
    } // public partial class SmartImage : UserControl
    #endregion SmartImage
} // namespace MediaPlayer
