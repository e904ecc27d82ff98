/*
 * Displays an SVG file from the media folder, rendered into a drawing by one reused SVGRender, and
 * hides it on Stop. Start with a track forwards the track's Play value. The string overload
 * reloads only when the name changes, so repeated starts with the same file keep the current
 * image.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using ValneZa.Configuration;
using ValneZa.MediaLib;

using SVGImage.SVG;

namespace MediaPlayer.Windows
{
	/// <summary>
	/// Interaction logic for SmartVector.xaml
	/// </summary>
	public partial class SmartVector : UserControl
	{
        private SVGRender render = new SVGRender();
        private string sLastMedia = "";

		public SmartVector()
		{
			InitializeComponent();
		}

		public void Start(PlayerTrack track)
		{
			try
			{
                Start(track.Play);
			}
			catch (Exception ex)
			{
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
		}

		public void Start(string s)
		{
			try
			{
				// A null or empty name, or the name already shown, skips loading and only shows
				// the control.
				if (s != sLastMedia && !string.IsNullOrEmpty(s))
				{
                    string sFile = System.IO.Path.Combine(Config.FullPathMedia, s);

                    if (File.Exists(sFile))
                    {
                        Uri uri = new Uri(sFile);
                        svg.ImageSource = render.LoadDrawing(sFile);
                    }
					// The name is recorded even when the file was missing, so that name is not
					// looked up again until a different one arrives.
					sLastMedia = s;
				}
                this.Visibility = Visibility.Visible;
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
    }
}
