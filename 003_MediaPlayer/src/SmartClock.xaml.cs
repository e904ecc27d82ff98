/*
 * Shows the current time, the date, or the weekday with time and date as white centred labels in a
 * grid, refreshed by a one-second DispatcherTimer. Start turns the track's subtype into a clock
 * type, rebuilds the labels through Layout only when that type changes, writes the text at once
 * through Update, and then lets the timer call Update every second. Layout, Update and SetFontSize
 * share the three label fields and the type field. Labels that a type does not use stay null, and
 * every writer skips them. Font sizes are recomputed on size changes and on each render, and
 * unloading clears labels and type and unhooks the tick, so the next Start builds everything
 * again.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValneZa.Configuration;
using ValneZa.Lib;

namespace MediaPlayer
{
    /// <summary>
    /// Interaction logic for SmartClock.xaml
    /// </summary>
    public partial class SmartClock : UserControl
    {
        #region Define

        private bool bDebug = false;

        #endregion Define

        #region Variables

        /// <summary>
        /// Its Tick is hooked in the constructor, removed on unload and hooked again by Start. The
        /// interval is set once to one second, so the shown time can trail the real minute change
        /// by up to about a second.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer ();
        /// <summary>
        /// Starts as None so the first Start always differs from it and builds the layout,
        /// because Start maps None to Time.
        /// </summary>
        private ValneZa.API.Etc.ClockType type = ValneZa.API.Etc.ClockType.None;

        /// <summary>
        /// Each label exists only for the clock types that show it: Time creates only labelTime,
        /// Date only labelDate, and DateTime all three. The others stay null, which is why every
        /// use checks for null.
        /// </summary>
        private Label? labelDow = null;
        private Label? labelDate = null;
        private Label? labelTime = null;

        private DateTime dtLayoutUpdatedUtc = DateTime.MinValue;
        private TimeSpan tsLayoutUpdated = new TimeSpan (0, 0, 1);

        #endregion Variables

        #region Constructors

        public SmartClock()
        {
            // A failure here is logged, not thrown, so the control can still be created with the
            // timer interval or tick not set.
            try
            {
                this.InitializeComponent ();
                this.Unloaded += SmartClock_Unloaded;

                timer.Interval = TimeSpan.FromSeconds (1);
                timer.Tick += Timer_Tick;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public SmartClock()

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Drops the labels and unhooks the tick so an unloaded clock holds no timer reference and
        /// stops updating. A later Start lays the labels out again and hooks the tick again.
        /// </summary>
        public void SmartClock_Unloaded (object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing the children lets the labels go. Setting type to None makes it differ
                // from any type Start picks, so the next Start runs Layout even for the same
                // subtype.
                this.grid.Children.Clear ();

                this.labelDate = null;
                this.labelDow = null;
                this.labelTime = null;
                this.type = ValneZa.API.Etc.ClockType.None;

                // Stopping and unhooking together means no tick reaches the unloaded control.
                // Start removes the handler before adding it, so it is attached exactly once
                // afterwards.
                timer.Stop ();
                timer.Tick -= Timer_Tick;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void SmartClock_Unloaded ()

        public void Start (PlayerTrack track)
        {
            try
            {
                // The subtype number is cast straight to ClockType. Any value that is not Date or
                // DateTime falls into the default branches of Layout and Update and shows the time
                // only.
                var ctNew = (ValneZa.API.Etc.ClockType)track.nSubType;
                // None means a plain time display.
                if (ctNew == ValneZa.API.Etc.ClockType.None) ctNew = ValneZa.API.Etc.ClockType.Time;

                // Rebuilding only on a change keeps the existing labels when the same clock starts
                // again; for example, two Time tracks in a row reuse one label.
                if (this.type != ctNew)
                {
                    this.type = ctNew;
                    Layout ();
                }

                // Update runs before the timer starts, so the text is right at once instead of
                // after the first one-second tick.
                Update ();
                // Removing first prevents a second subscription when Start is called repeatedly,
                // which would run Update twice per tick.
                timer.Tick -= Timer_Tick;
                timer.Tick += Timer_Tick;
                timer.Start ();

                App.SetFullscreenBackgroundMedia ("gradient-2.jpg");
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Start ()

        public void Stop ()
        {
            try
            {
                timer.Stop ();

                // Invoke runs the change on the control's UI thread, inline when the caller is
                // already on it, so Stop can hide the clock when called from another thread.
                this.Dispatcher.Invoke (() =>
                {
                    this.Visibility = Visibility.Hidden;
                });
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Stop ()

        private void Timer_Tick (object? sender, EventArgs e)
        {
            Update ();
        } // private void Timer_Tick (object sender, EventArgs e)

        private void Update ()
        {
            try
            {
                // DisableProcessing holds off the dispatcher while the labels change, so layout
                // and render see all new values together rather than one label at a time.
                // Processing resumes when the using block ends.
                using (Dispatcher.DisableProcessing ())
                {
                    // Local time and the current culture decide the text: ToShortDateString and
                    // ToShortTimeString use the culture's short patterns, and dddd gives the full
                    // weekday name.
                    DateTime dt = DateTime.Now;
                    switch (this.type)
                    {
                        case ValneZa.API.Etc.ClockType.Date:
                            if (this.labelDate != null) this.labelDate.Content = $"{dt.ToShortDateString ()}";
                            break;

                        case ValneZa.API.Etc.ClockType.DateTime:
                            if (this.labelDow != null) this.labelDow.Content = $"{dt.ToString ("dddd")}";
                            if (this.labelTime != null) this.labelTime.Content = $"{dt.ToShortTimeString ()}";
                            if (this.labelDate != null) this.labelDate.Content = $"{dt.ToShortDateString ()}";
                            break;

                        // Time and any unknown type write only labelTime, matching the single
                        // label that Layout creates for them.
                        case ValneZa.API.Etc.ClockType.Time:
                        default:
                            if (this.labelTime != null) this.labelTime.Content = $"{dt.ToShortTimeString ()}";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // private void Update ()

        private void Layout ()
        {
            try
            {
                using (Dispatcher.DisableProcessing ())
                {
                    // Old labels, rows and fields are cleared before new ones are added, so no
                    // label of the previous type stays in the grid or gets updated.
                    this.grid.Children.Clear ();

                    this.labelDate = null;
                    this.labelDow = null;
                    this.labelTime = null;

                    this.grid.RowDefinitions.Clear ();

                    switch (this.type)
                    {
                        case ValneZa.API.Etc.ClockType.Date:
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

                            this.labelDate = new Label ();
                            SetupLabel (this.labelDate);
                            this.grid.Children.Add (this.labelDate);
                            break;

                        // Five star rows weighted 1, 8, 16, 8 and 1 split the height into 34
                        // parts. The time in row 2 gets 16/34, about 47 percent. The weekday in
                        // row 1 and the date in row 3 get about 23.5 percent each. Rows 0 and 4
                        // are empty margins of about 3 percent.
                        case ValneZa.API.Etc.ClockType.DateTime:
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (8, GridUnitType.Star) });
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (16, GridUnitType.Star) });
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (8, GridUnitType.Star) });
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

                            this.labelDow = new Label ();
                            SetupLabel (this.labelDow);
                            Grid.SetRow (this.labelDow, 1);
                            this.grid.Children.Add (this.labelDow);

                            this.labelTime = new Label ();
                            SetupLabel (this.labelTime);
                            Grid.SetRow (this.labelTime, 2);
                            this.grid.Children.Add (this.labelTime);

                            this.labelDate = new Label ();
                            SetupLabel (this.labelDate);
                            Grid.SetRow (this.labelDate, 3);
                            this.grid.Children.Add (this.labelDate);
                            break;

                        // With one star row the label fills the whole grid, and Grid.Row stays at
                        // its default of 0.
                        case ValneZa.API.Etc.ClockType.Time:
                        default:
                            this.grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

                            this.labelTime = new Label ();
                            SetupLabel (this.labelTime);
                            this.grid.Children.Add (this.labelTime);
                            break;
                    }
                }

                // Invalidating visual, measure and arrange after the block makes WPF lay out and
                // redraw the new labels. That render pass reaches OnRender, which sizes their
                // fonts.
                InvalidateVisual ();
                InvalidateMeasure ();
                InvalidateArrange ();
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // private void Layout ()

        private void SetupLabel (Label label)
        {
            // Content is centred inside each label, while the label itself stretches over its
            // whole grid row.
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            label.VerticalContentAlignment = VerticalAlignment.Center;

            label.HorizontalAlignment = HorizontalAlignment.Stretch;
            label.VerticalAlignment = VerticalAlignment.Stretch;

            // The transparent background leaves whatever lies behind the control visible, and the
            // text is white.
            label.Background = new SolidColorBrush (System.Windows.Media.Colors.Transparent);
            label.Foreground = new SolidColorBrush (System.Windows.Media.Colors.White);
        } // private void SetupLabel ()

        private void SetFontSize ()
        {
            try
            {
                switch (this.type)
                {
                    case ValneZa.API.Etc.ClockType.Date:
                        if (this.labelDate != null) App.CalcSize (this.labelDate, 0.8f, true, true, 0, 0);
                        break;

                    case ValneZa.API.Etc.ClockType.DateTime:

                        // In the DateTime layout the weekday and date share the smaller of their
                        // two computed sizes so both lines match, while the time keeps its own
                        // size. For example, weekday 48 and date 36 gives both 36. A null label
                        // leaves its size at 0, and that 0 then becomes the shared size.
                        float fFontDow = 0;
                        float fFontTime = 0;
                        float fFontDate = 0;
                        if (this.labelDow != null) fFontDow = App.CalcSize (this.labelDow, 0.8f, true, true, 0, 0);
                        if (this.labelTime != null) fFontTime = App.CalcSize (this.labelTime, 0.8f, true, true, 0, 0);
                        if (this.labelDate != null) fFontDate = App.CalcSize (this.labelDate, 0.8f, true, true, 0, 0);

                        float fFontWeek = Math.Min (fFontDow, fFontDate);
                        if (this.labelDow != null) this.labelDow.FontSize = fFontWeek;
                        if (this.labelTime != null) this.labelTime.FontSize = fFontTime;
                        if (this.labelDate != null) this.labelDate.FontSize = fFontWeek;
                        break;

                    case ValneZa.API.Etc.ClockType.Time:
                    default:
                        if (this.labelTime != null) App.CalcSize (this.labelTime, 0.8f, true, true, 0, 0);
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // private void SetFontSize ()

        #endregion Methods

        #region Events

        /// <summary>
        /// Both a size change and every render recompute the font sizes, so the text follows the
        /// control's size.
        /// </summary>
        private void UserControl_SizeChanged (object sender, SizeChangedEventArgs e)
        {
            SetFontSize ();
        } // private void UserControl_SizeChanged (object sender, SizeChangedEventArgs e)

        private void UserControl_LayoutUpdated (object? sender, EventArgs e)
        {
        } // private void UserControl_LayoutUpdated (object sender, EventArgs e)

        private void grid_Loaded (object sender, RoutedEventArgs e)
        {
        } // private void grid_Loaded (object sender, RoutedEventArgs e)

        /// <summary>
        /// SetFontSize runs before base.OnRender, so each render pass, including the one after
        /// Layout's invalidations, draws with freshly computed sizes.
        /// </summary>
        protected override void OnRender (DrawingContext drawingContext)
        {
            SetFontSize ();
            base.OnRender (drawingContext);
        } // protected override void OnRender (DrawingContext drawingContext)

        /// <summary>
        /// Rewrites the label text at once, without waiting for the next tick and without touching
        /// layout or timer.
        /// </summary>
        public void Refresh ()
        {
            Update ();
        } // public void Refresh ()

        #endregion Events
    } // public class SmartClock : UserControl
} // namespace MediaPlayer
