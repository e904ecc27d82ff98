/*
 * Shows or hides a user control in response to player start and stop calls. Start ignores the
 * track it is given and only makes the control visible, while Stop hides it but keeps its layout
 * space; errors from either are logged, not thrown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValneZa.Configuration;

namespace MediaPlayer.Windows
{
    public partial class SmartCAStats : UserControl
    {
        public SmartCAStats()
        {
            InitializeComponent();
        }

        public void Start(PlayerTrack track)
        {
            try
            {
                Visibility = Visibility.Visible;
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        public void Stop()
        {
            try
            {
                Visibility = Visibility.Hidden;
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
