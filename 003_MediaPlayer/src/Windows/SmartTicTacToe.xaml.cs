/*
 * Shows the control on Start and hides it on Stop; the track passed to Start is not read.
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
	/// Interaction logic for SmartTicTacToe.xaml
	/// </summary>
    public partial class SmartTicTacToe : UserControl
	{
		public SmartTicTacToe()
		{
			InitializeComponent();
		}

		public void Start(PlayerTrack track)
		{
			try
			{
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
                // Unlike the other controls, hiding here sets visibility directly rather than
                // going through the dispatcher.
                this.Visibility = Visibility.Hidden;
			}
			catch (Exception ex)
			{
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
