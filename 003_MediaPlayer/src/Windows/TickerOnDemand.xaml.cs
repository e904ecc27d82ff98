/*
 * Builds a row of buttons, one for each entry in the shared `ondemand` array, while holding
 * `mutexOnDemand`. Each button's `Tag` holds its array index, and each button is sized to its
 * label. A click parses the index back from the `Tag` and passes it to the main window's
 * `OnLoadOnDemand`. `Stop` removes the buttons and hides the control, so a later `Start` builds
 * them anew from the array as it is then.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using MediaPlayer;
using ValneZa.Configuration;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using static MediaPlayer.App;

namespace MediaPlayer.Windows
{
    /// <summary>
    /// Interaction logic for TickerOnDemand.xaml
    /// </summary>
    public partial class TickerOnDemand : UserControl
    {
        private bool bDebug = false;

        /// <summary>
        /// Horizontal padding in pixels: set as the button's left and right padding, and added
        /// twice to the measured text width in CalcSize.
        /// </summary>
        private int nPadding = 15;

        public TickerOnDemand()
        {
            InitializeComponent();
        }

        public void Start()
        {
            try
            {
                // Waits at most App.nMutexTimeout for the lock; if the wait times out, no buttons
                // are created, yet the control is still made visible below.
                if (mutexOnDemand.WaitOne(App.nMutexTimeout, false))
                {
                    try
                    {
                        // create a button for every ondemand link
                        if (ondemand != null)
                        {
                            for (int i = 0; i < ondemand.Length; i++)
                            {
                                Button button = new Button();
                                button.Content = ondemand[i].sName;
                                // The index goes into Tag so the shared click handler knows which
                                // entry was chosen, without one closure per button.
                                button.Tag = i;
                                button.Padding = new Thickness(nPadding, 0, nPadding, 0);
                                button.Height = 20;
                                CalcSize(button);
                                button.Click += new RoutedEventHandler(Button_Click);
                                grid.Children.Add(button);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    // Placed after the inner catch, so the mutex is released even when building a
                    // button throws.
                    mutexOnDemand.ReleaseMutex();
                }

                Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }

        public void Stop()
        {
            try
            {
                grid.Children.Clear();

                Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Sets the width to the label's width measured in FontFace at a fixed 16-unit size, plus
        /// padding on both sides. Example: a label 100 units wide gives 100 + 15 + 15 = 130. Null
        /// or empty content returns early and leaves the width unset.
        /// </summary>
        private void CalcSize(Button button)
        {
            float fontSize = 16.0f;

            try
            {
                if (button == null || button.Content == null)
                {
                    return;
                }
                if (button.Content.ToString() == "")
                {                    
                    return;
                }
                if (button.FontFamily.Source != FontFace)
                {
                    button.FontFamily = new FontFamily(FontFace);
                }                
                string fmt = "";
                if (button.Content != null)
                {
                    // The content is cast to String; content of any other type throws, and the
                    // exception is logged with the width left unset.
                    fmt = ((String)button.Content).ToString();
                }
                FontFamily fontFamily = new FontFamily(FontFace);
                FontStyle fontStyle = FontStyles.Normal;
                FontWeight fontWeight = FontWeights.Normal;
                FontStretch fontStretch = FontStretches.Normal;
                FormattedText formattedText = new FormattedText(fmt,
                   System.Globalization.CultureInfo.CurrentCulture,
                   System.Windows.FlowDirection.LeftToRight,
                   new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                   fontSize,
                   Brushes.Black, VisualTreeHelper.GetDpi(Application.Current.MainWindow).PixelsPerDip);

                button.Width = ((double)formattedText.Width) + nPadding + nPadding;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                Button? button = (Button?)sender;
                if (button != null && button.Tag != null)
                {
                    int nIndex = 0;
                    // Tag holds a boxed int, so ToString and TryParse recover the index; when
                    // parsing fails or there is no main window, the click does nothing.
                    if (int.TryParse(button.Tag.ToString(), out nIndex) && Application.Current != null && Application.Current.MainWindow != null)
                    {
                        MainWindow? window = Application.Current.MainWindow as MainWindow;
                        if (window != null)
                        {
                            window.OnLoadOnDemand(nIndex);
                        }
                    }
                }
                // Marks the click as handled so it does not bubble to parent elements.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {            
        }
    }
}
