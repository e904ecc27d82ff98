/*
 * Lets the user either keep a valid existing player configuration or fetch a new one from the
 * signage service with an install key. The constructor opens the stored configuration and picks
 * the starting radio button by whether it passes the Pla check. The radio and key-entry handlers
 * then go through Enable and EnableOk to gate the OK and Close buttons. OK blocks the UI thread on
 * GetConfig, rejects replies that look like error pages, writes the text with Config.Replace and
 * validates it again before enabling Close.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValneZa.Configuration;
using ValneZa.Lib;

namespace MediaPlayer.Windows
{
    /// <summary>
    /// Interaction logic for Install.xaml
    /// </summary>
    public partial class Install : Window
    {
        /// <summary>
        /// Base address of the service; GetConfigAsync appends the install path and query string to
        /// it.
        /// </summary>
        private const string sHost = "https://api.signage-service.example";

        public Install()
        {
            InitializeComponent();

            //Check for existing configuration file
            try
            {
                // Stays false when the file can't be opened, when it fails the Pla check, or when
                // the check throws, so all three cases fall through to the new-key path.
                bool bConfigExists = false;
                var config = new Config((LogDelegate)App.Log);
                if (config.Open(false))
                {
                    try
                    {
                        bConfigExists = config.IsTheConfigLegal(Config.ConfigType.Pla, false);
                    }
                    catch (Exception err2)
                    {
                        App.Log(err2.ToString(), EventLogEntryType.Error);
                    }
                    // Close runs only after a successful Open.
                    config.Close();
                }
                if (bConfigExists)
                {
                    radioOld.IsChecked = true;
                    // The key box is disabled, but both radios stay enabled so the user can still
                    // switch to entering a new key.
                    Enable(false);
                    radioOld.IsEnabled = true;
                    radioNew.IsEnabled = true;
                }
                else
                {
                    //No configuration file, enable install key
                    radioOld.IsEnabled = false;
                    // With the old option disabled, the only way forward is a key that EnableOk
                    // accepts.
                    radioNew.IsChecked = true;
                    Enable(true);
                }
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Re-evaluates the OK button on every key release, so it turns on as soon as the key has
        /// the expected shape.
        /// </summary>
        private void textBoxInstallKey_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                EnableOk();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetConfig blocks until the HTTP request finishes; any network failure comes back
                // as an empty string.
                var sConfig = GetConfig(textBoxInstallKey.Text.Trim());
                // A reply containing DOCTYPE or Runtime error is taken as a server error page
                // rather than configuration text, so nothing is written.
                if (sConfig == "" || sConfig.Contains("DOCTYPE") || sConfig.Contains("Runtime error"))
                {
                        textBlockResult.Text = "Configuration download error";
                        App.Log("Configuration download error", EventLogEntryType.Error);
                        return;
                }
                var config = new Config((LogDelegate)App.Log);
                // The downloaded text is stored first; validation runs afterwards on the stored
                // result.
                if (!config.Replace(sConfig))
                {
                    textBlockResult.Text = "An error occurred saving the configuration";
                    App.Log("An error occurred saving the configuration", EventLogEntryType.Error);
                    return;
                }
                if (!config.IsTheConfigLegal(Config.ConfigType.Pla, false))
                {
                    textBlockResult.Text = "An error occurred building the configuration";
                    App.Log("An error occurred building the configuration", EventLogEntryType.Error);
                    return;
                }
                textBlockResult.Text = "Configuration updated successfully";
                App.Log("Configuration updated successfully", EventLogEntryType.Information);
                // Close is enabled here only after the new configuration passes validation.
                buttonClose.IsEnabled = true;
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void radioOld_Checked(object sender, RoutedEventArgs e)
        {
            Enable(false);
            EnableOk();
        }

        private void radioNew_Checked(object sender, RoutedEventArgs e)
        {
            Enable(true);
            EnableOk();
        }

        /// <summary>
        /// bNew true enables the install-key label and box; false disables them.
        /// </summary>
        private void Enable(bool bNew)
        {
            try
            {
                // Returns early if called before the named controls exist, such as from a Checked
                // event raised while the XAML is still loading.
                if(labelInstall==null) return;
                labelInstall.IsEnabled = bNew;
                textBoxInstallKey.IsEnabled = bNew;
                textBoxInstallKey.Focus();

                EnableOk();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void EnableOk()
        {
            try
            {
                // Each control is null-checked for the same reason; OK needs the new option plus a
                // plausible key, and Close follows the old option.
                if (radioNew != null)
                    if (radioNew.IsChecked.HasValue && buttonOk != null)
                        buttonOk.IsEnabled = radioNew.IsChecked.Value && DoesInstallKeyLookOk();
                if (radioOld != null)
                    if (radioOld.IsChecked.HasValue && buttonClose != null)
                        buttonClose.IsEnabled = radioOld.IsChecked.Value;
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private bool DoesInstallKeyLookOk()
        {
            try
            {
                string sInstallKey = textBoxInstallKey.Text.Trim();
                // Left as char 0 for an empty key, so the string is never indexed when it has no
                // characters.
                char sFirstChar = (char)0;
                if (sInstallKey.Length > 0) sFirstChar = sInstallKey[0];
                // Example: I12345678 (nine characters starting with a capital I) passes, while
                // i12345678 or a ten-character key fails. Only the shape is checked here, not
                // whether the server knows the key.
                return sInstallKey.Length == 9 && sFirstChar == 'I';
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
            return false;
        }

        private string GetConfig(string sInsAgent)
        {
            // Task.Run moves the async call onto the thread pool, so blocking on GetResult from
            // the UI thread does not wait on the dispatcher it is holding.
            var config = Task.Run(() => GetConfigAsync(sHost, sInsAgent)).GetAwaiter().GetResult();
            return config;
        }

        private async Task<string> GetConfigAsync(string sHost, string sInsAgent)
        {
            var config = "";
            try
            {
                string url = sHost + "/api/install/GetConfigShell";
                // The trimmed key goes into the insAgent query parameter as typed.
                url += "?insAgent=" + sInsAgent;

                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", App.UserAgent);

                using var response = await client.GetAsync(url);
                // The body is read whatever the HTTP status, so the text of an error page reaches
                // buttonOk_Click, which filters it.
                config = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
            }
            // Empty when the request or the read throws, because the catch discards the exception.
            return config;
        }
    }
}
