/*
 * Shows the application version from App.Version in a small window that its Close button shuts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MediaPlayer.Windows;

/// <summary>
/// Interaction logic for AboutBox.xaml
/// </summary>
public partial class AboutBox : Window
{
    public AboutBox()
    {
        InitializeComponent();

        version.Content = App.Version;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
