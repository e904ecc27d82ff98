/*
 * Shows the first reminder text of a track over a full-screen gradient background and hides the
 * control again on Stop.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ValneZa.Configuration;

namespace MediaPlayer.Windows
{
	/// <summary>
	/// Interaction logic for SmartReminder.xaml
	/// </summary>
	public partial class SmartReminder : UserControl
	{
		bool bDebug = false;

		public SmartReminder()
		{
			InitializeComponent();
		}

		public void Start(PlayerTrack track)
		{
			try
			{
				// A null track, a null list or an empty list returns without changing the text or
				// the visibility.
				if (track == null) return;
				if (track.reminders == null) return;
				if (track.reminders.Length == 0) return;
				// Only the first entry is shown; any later reminders are ignored.
				label.Content = track.reminders[0].sReminder;
				App.SetFullscreenBackgroundMedia("gradient-2.jpg");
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
				// Hiding runs on the UI thread through the dispatcher.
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
