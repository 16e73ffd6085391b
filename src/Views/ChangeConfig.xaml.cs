/*
 * Lets the user edit one or two signal-conditioner channels and write the settings to the unit
 * over a serial port. The constructor loads each channel's current settings into a NormevexUnit
 * through ChannelConfig, then fills the combo boxes and selects those values. On legacy firmware
 * the settings come from a fixed-layout model string; otherwise they come from MainWindow's
 * dictionaries. Choosing an input type rebuilds the dependent lists, and in single-sensor mode
 * channel 2 copies channel 1. SendConfig_Click captures the choices on the UI thread and runs
 * RetrieveConfiguration on a worker; enabling channel 2 runs AccessConfiguration the same way.
 * Both poll static flags and MainWindow status getters between commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using _5580_Signal_Conditioner.DB;
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;
using static _5580_Signal_Conditioner.Unit.Settings;
using static _5580_Signal_Conditioner.Utils.Dels;
using Timer = System.Timers.Timer;

namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Interaction logic for ChangeConfig.xaml
    /// </summary>
    public partial class ChangeConfig
    {
        #region Data Members

        //General
        protected SerialPort serialPort;
        /// <summary>
        /// Static handles to this window's filter-taps counter and current-command text blocks,
        /// assigned in the constructor. Any code holding the class can reach them without the
        /// instance. A newer window overwrites both. RetrieveConfiguration and AccessConfiguration
        /// hide them when a send completes.
        /// </summary>
        public static TextBlock filterProgressText;
        public static TextBlock currentCommandText;
        /// <summary>
        /// Set to true only inside the success message box callback of RetrieveConfiguration.
        /// SendConfig_Click reads it after the worker returns to choose between closing the window
        /// and restoring the controls for another try.
        /// </summary>
        private bool configDone;
        /// <summary>
        /// True when channel 1's full-scale ID contains "I" while channel 2 is being enabled. It
        /// swaps the full-scale code used for channel 2 to "102A" and is cleared as soon as
        /// ModelPartF has been built.
        /// </summary>
        private bool ImpactMode2Set;
        /// <summary>
        /// Read once from MainWindow in the constructor. It picks between the separate
        /// high-pass/low-pass combos and the single band-pass filter-range combo in every handler
        /// and send path. It also turns off the config-mode and filter-tap steps on the unit.
        /// </summary>
        private static bool BackwardsCompatible;

        //Supplied Lists
        public static bool SimulationMode { get; set; } = false;
        /// <summary>
        /// Drives EnableBtn: 1 means channel 2 is shown as enabled, 2 means disabled, and 0 is the
        /// value a click produces on its way to disabling. Being static, it outlives the window.
        /// </summary>
        public static int Ch2EnableMode { get; set; } = 1;
        /// <summary>
        /// Raised through Set_Filters_Resend_Failed. After a send or a channel-2 enable finishes, a
        /// true value marks Exception_Thrown, clears SendingConfig and closes the window. The flag
        /// is then lowered so the next send starts clean.
        /// </summary>
        public static bool Filters_Resend_Failed { get; set; } = false;
        /// <summary>
        /// Holds the result of the access-key dialog in simulation mode; only when true is channel
        /// 2 split from channel 1.
        /// </summary>
        public static bool SimulationAccess { get; set; } = false;

        //ComboBox Datasources
        private List<Itemvalues> FullScaleRangeItemsShown;
        /// <summary>
        /// Assigned once in the constructor from MainWindow. It is the source for both channels'
        /// filter-range lists and for the decimation lookup done when channel 2 is enabled.
        /// </summary>
        private readonly IList<Signal_FilterRange> FilterRangeList;
        /// <summary>
        /// Raised when enabling channel 2 starts on a connected unit. It is lowered when the
        /// access-key dialog is about to open or when the password is refused.
        /// </summary>
        public static bool Chann2_sw { get; set; } = false;

        //Selected inputs
        public static Dictionary<string, string> selectedInputsDictCH1 = new Dictionary<string, string>();
        /// <summary>
        /// Per-channel snapshots of the values chosen in SendConfig_Click on non-legacy firmware,
        /// under the same keys as MainWindow's config dictionaries. FiltersMatch compares their
        /// bpHigh and bpLow against the unit's current values. The channel 2 snapshot has no
        /// chConfig key.
        /// </summary>
        public static Dictionary<string, string> selectedInputsDictCH2 = new Dictionary<string, string>();

        #endregion

        #region Private Members

        // Objects - UNIT MODEL CONFIG
        private readonly NormevexUnit SignalConditionerCH1 = MainWindow.GetSigCondCH1();//Current configuration CH1
        /// <summary>
        /// Both unit objects come from MainWindow and are shared with it. ChannelConfig overwrites
        /// their IDs, and the combos are then positioned to match those IDs. Channel 2's Relay and
        /// filter checksums are read from here when channel 2 is sent.
        /// </summary>
        private readonly NormevexUnit SignalConditionerCH2 = MainWindow.GetSigCondCH2();//Current configuration CH2

        // Objects - HELPER CLASSES
        private readonly Settings DataSettings = new Settings();//Retreives configuration setting lists
        /// <summary>
        /// Writes the individual commands to the port. Its methods return false on failure, and
        /// both send paths stop at the first false.
        /// </summary>
        private readonly Commands UnitCommands = new Commands();//Serial port commands
        /// <summary>
        /// Collects what is sent for channel 1: impact mode and enable state from the constructor,
        /// then keyways, channel ID, model part and filter taps from SendConfig_Click.
        /// RetrieveConfiguration passes it to ChannelConfiguration and InitiateCommands.
        /// </summary>
        private readonly UnitConfig ConfigCH1 = new UnitConfig("ch1", "str1", "ch1", "pwon", "a");//Configuration of unit to send
        /// <summary>
        /// Channel 2's InputChannel and PowerMode are overwritten in RetrieveConfiguration: "ch1"
        /// and "off" in single-sensor mode, "ch2" and "pwon" in dual mode.
        /// </summary>
        private readonly UnitConfig ConfigCH2 = new UnitConfig("ch2", "str2", "ch2", "off", "b");
        /// <summary>
        /// Built once per window from FilterTapsDict and only read by FiltersMatch. A band-pass ID
        /// missing from it makes that lookup throw.
        /// </summary>
        private readonly Dictionary<string, string> fTapDict = FilterTapsDict();
        /// <summary>
        /// Fills a UnitConfig with filter taps for a chosen band-pass before the filter commands
        /// are sent. It is skipped for "0-0" and "1-4".
        /// </summary>
        private readonly DBConnection DBConnection = new DBConnection();

        /// <summary>
        /// Set only when a kept password is reused while enabling channel 2.
        /// </summary>
        public string UserPass { get; set; } = "";

        //Delegates
        private readonly TextBlockTextSetterDel setTextBlockText = Dels.setTextBlockText;
        /// <summary>
        /// Each setter applies one value to every control passed to it, which is why the calls
        /// below list several controls at once.
        /// </summary>
        private readonly TextBoxTextSetterDel setTextBoxText = Dels.setTextBoxText;
        private readonly UIVisSetterDel setUIVisibility = Dels.UIVisSetter;
        private readonly UIForegroundAndBackgroundColorSetterDel setUIForeground = Dels.setUIForeground;
        private readonly UIForegroundAndBackgroundColorSetterDel setUIBackground = Dels.setUIBackground;
        private readonly TextBlockForegroundColorSetterDel setTextBlockForeground = Dels.setTextBlockForeground;
        private readonly UIEnabledSetterDel setUIEnabledStatus = Dels.setUIEnabledStatus;
        private readonly ButtonCheckSetterDel setCheckboxCheckStatus = Dels.setCheckboxCheckStatus;
        private readonly ButtonCheckSetterDel setRadioButtonCheckStatus = Dels.setRadioButtonCheckStatus;

        //ComboBox Datasources
        private List<Itemvalues> InputSignalTypeItems = new List<Itemvalues>();
        /// <summary>
        /// Only the input-type list is replaced by PopulateChannel1 and PopulateChannel2. A combo
        /// still bound to the old instance must be rebound before indices are copied between
        /// channels.
        /// </summary>
        private List<Itemvalues> FullScaleRangeItems = new List<Itemvalues>();
        private List<Itemvalues> HighPassFilterItems = new List<Itemvalues>();
        private List<Itemvalues> LowPassFilterItems = new List<Itemvalues>();
        /// <summary>
        /// Shared by both channels and replaced by PopulateSensorOutput and PopulateSensorInOut2,
        /// so the field points at whichever list was built last. Each combo keeps the list it was
        /// given.
        /// </summary>
        private List<Itemvalues> SensorOutputItems = new List<Itemvalues>();
        /// <summary>
        /// The full events-per-revolution list for the current input type. The events combos
        /// usually get a GetRange copy of it that starts at entry 1, not the list itself.
        /// </summary>
        private List<Itemvalues> PulsesPerRevItems = new List<Itemvalues>();
        /// <summary>
        /// Filled once by PopulateFilters and never replaced, so FilterRangeIndex can always map
        /// channel 1's stored band-pass to a combo index.
        /// </summary>
        private readonly List<Filtervalues> FilteritemsCh1 = new List<Filtervalues>();
        /// <summary>
        /// Replaced on every PopulateFiltersCh2 call with the list just bound to cbFilterRange2, so
        /// FilterRangeIndex searches the same entries the combo shows.
        /// </summary>
        private List<Filtervalues> FilterRangeListCh2 = new List<Filtervalues>();

        //Filter
        private Filtervalues channel1FIR = new Filtervalues();
        /// <summary>
        /// Items chosen in the filter-range combos at send time. BandPassID has the form "high-low"
        /// and is split into the bpHigh and bpLow values sent to the unit.
        /// </summary>
        private Filtervalues channel2FIR = new Filtervalues();

        //Restart
        private readonly List<int> chidItems = new List<int>();

        //Access Sensor Model
        private static bool waitFlag = true;

        //General
        private int FSIndexCH1 { get; set; }
        /// <summary>
        /// Combo indices found by PopulateFS, PopulateSensorOutput and PopulatePulsesPerRev (and
        /// their channel-2 versions) while the lists are built. PopulateCurrentValuesCH1 and
        /// PopulateCurrentValuesCH2 apply them afterwards. Each keeps its previous value when no
        /// list entry matches.
        /// </summary>
        private int SensorIOIndexCH1 { get; set; }
        private int PulseIndexCH1 { get; set; }

        private int FSIndexCH2 { get; set; }
        private int SensorIOIndexCH2 { get; set; }
        private int PulseIndexCH2 { get; set; }

        //Values
        private string SelectedInputValueCH1 { get; set; }
        /// <summary>
        /// Read from the combos on the UI thread in SendConfig_Click before Task.Run.
        /// RetrieveConfiguration, on the worker, uses these copies rather than the controls.
        /// </summary>
        private string SelectedFSRCH1 { get; set; }
        private string SelectedSensorCH1 { get; set; }
        private string SelectedPulsesCH1 { get; set; }
        private string SelectedFilterCH1 { get; set; }
	
        //Input CH2 values
        private string SelectedInputValueCH2 { get; set; }
        private string SelectedFSRCH2 { get; set; }
        private string SelectedSensorCH2 { get; set; }
        private string SelectedPulsesCH2 { get; set; }
        private string SelectedFilterCH2 { get; set; }

        #endregion

        #region RealTime Private Member Methods

        // Configuration Actions
        private bool ProximityInputSelected()
        {
            // Input value "3" is the one for which this window offers events-per-revolution
            // choices.
            return SelectedInputValueCH1 == "3";
        }

        /// <summary>
        /// Parses the first three characters of channel 1's full-scale value; codes above 78 count
        /// as speed ranges. Example: "502P" gives 502, which is true; "075" followed by a letter
        /// gives 75, which is false. SelectedFSRCH1 must hold at least three leading digits or
        /// int.Parse throws.
        /// </summary>
        private bool SpeedFSRSelected()
        {
            return int.Parse(SelectedFSRCH1.Substring(0, 3)) > 78;
        }

        /// <summary>
        /// Low-pass index parsed from cbLPFilter1 or cbLPFilter2 in backwards-compatible mode. It
        /// is passed as text to ChannelConfiguration where newer firmware gets a band-pass ID.
        /// </summary>
        private int SelectedLPF { get; set; }
        private int SelectedLPF2 { get; set; }

        #endregion

        #region Properties

        //Legacy Password
        public bool PasswordKeep { get; set; }
        public string PasswordSaved { get; set; }

        //Public Fields
        public bool Channel2Enabled { get; set; }
        public int Ch2SensorConfigMode { get; set; }
        /// <summary>
        /// With SendingConfig, decides in OnClosing whether the window may close. SendingConfig is
        /// true while commands are going out; ConfigSet becomes true once they succeed.
        /// </summary>
        public bool ConfigSet { get; set; }
        public bool SendingConfig { get; set; }
        public bool Exception_Thrown { get; set; }

        // Local Models
        public string ChannelID1 { get; set; }
        /// <summary>
        /// Recorded from the ID combos only in simulation mode.
        /// </summary>
        public string ChannelID2 { get; set; }
        /// <summary>
        /// Model strings. On legacy firmware ChannelConfig reads them at fixed character positions.
        /// In simulation mode SendConfig_Click rebuilds them from the combos.
        /// </summary>
        public string ModelCh1 { get; set; }
        public string ModelCh2 { get; set; }
        
        private bool Access { get; set; }

        #endregion

        /// <summary>
        /// Raised only through OnPropertyChanged, and only when a handler is attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The most recent timer created by SetTimer. The wait loops stop and dispose it after they
        /// exit, whether the wait ended by timeout or by the awaited status.
        /// </summary>
        private static Timer aTimer;

        /// <summary>
        /// Starts one timed wait for the busy loops. waitFlag goes true and a new timer fires after
        /// the given delay. Example: SetTimer(2000) keeps waitFlag true for about two seconds,
        /// after which OnTimedEvent clears it and the polling loop ends.
        /// </summary>
        private static void SetTimer(int milliseconds)
        {
            // Each wait starts with the flag set, so an earlier time-out does not end it at once.
            waitFlag = true;
            // A fresh timer is created on each call. Although AutoReset is true, OnTimedEvent
            // stops it on its first tick, so each timer fires at most once.
            aTimer = new Timer(milliseconds);
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        private static void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // A late tick of an earlier timer neither stops the current one nor ends its wait.
            var timer = (Timer)source;
            // Stopping and disposing inside the handler is what turns the auto-resetting timer
            // into a single timeout.
            timer.Stop();
            timer.Dispose();
            Console.WriteLine("The Elapsed event was raised at {0:HH:mm:ss.fff}", e.SignalTime);
            // Reference comparison with the static field, so only the timer from the latest
            // SetTimer call ends a wait.
            if (timer == aTimer)
                waitFlag = false;
        }

        #region Constructor

        // Change Configuration
        public ChangeConfig(SerialPort unitSerialPort, bool simMode, int dualMode, string modelCH1,
            string modelCH2, int chidNo1, int chidNo2, bool impact1, bool impact2)
        {
            // Must come first because every control used below is created here. chidNo1 and
            // chidNo2 are 1-based channel numbers that later become combo indices by subtracting
            // one. dualMode becomes Ch2SensorConfigMode.
            InitializeComponent();
            
            //Global fields
            DataContext = this;
            // Setting DataContext makes XAML bindings resolve against this window's properties.
            serialPort = unitSerialPort;
            SimulationMode = simMode;
            Ch2SensorConfigMode = dualMode;

            // Config models
            ModelCh1 = modelCH1;
            // These strings are parsed by ChannelConfig only on legacy firmware outside
            // simulation. Otherwise the MainWindow dictionaries are used.
            ModelCh2 = modelCH2;

            //IMPACT Mode
            ConfigCH1.ImpactMode = impact1;
            // Impact flags decide below whether input and filter combos are locked, and which
            // filters PopulateFilters and PopulateFiltersCh2 offer.
            ConfigCH2.ImpactMode = impact2;


            if (VersionManager.LegacyFirmware && !SimulationMode)
            {
                // On legacy firmware with a real unit, both channels take the last character of
                // the channel 2 model string as relay ID. On newer firmware both take channel 1's
                // "relayOut" entry. Legacy firmware in simulation mode leaves RelayID as
                // MainWindow had it.
                SignalConditionerCH1.RelayID = modelCH2.Substring(modelCH2.Length - 1,1);
                SignalConditionerCH2.RelayID = modelCH2.Substring(modelCH2.Length - 1,1);
            }
            else if (!VersionManager.LegacyFirmware)
            {
                SignalConditionerCH1.RelayID = MainWindow.ConfigDictCH1["relayOut"];
                SignalConditionerCH2.RelayID = MainWindow.ConfigDictCH1["relayOut"];
            }


            //Legacy Password    
            UserSettings.KeepPassword = MainWindow.GetKeepPassword();
            // Copies the saved-password settings into UserSettings, where PasswordHandler and the
            // enable paths read them.
            UserSettings.SavedPassword = MainWindow.GetSavedPassword();

            // Channel readings
            ConfigCH1.EnableDisableMode = SignalConditionerCH1.ChannelIsEnabled;
            // IsEnabled and IsDisabled on the UnitConfig objects test this value later, so it must
            // be copied before the channel 2 branches below.
            ConfigCH2.EnableDisableMode = SignalConditionerCH2.ChannelIsEnabled;

            //Filter Dictionary
            FilterRangeList = MainWindow.GetFilterRangeList();
            // Read here because the visibility choice just below and all later handlers depend on
            // it.
            BackwardsCompatible = MainWindow.Get_Backwards_Compatibility();

            if (BackwardsCompatible)
            {
                // Only the controls of the active filter scheme are made visible here. Nothing in
                // this constructor hides the others.
                setUIVisibility(Visibility.Visible, cbHPFilter1, bcText1, cbLPFilter1,
                    cbHPFilter2, bcText2, cbLPFilter2);
            }
            else
            {
                setUIVisibility(Visibility.Visible, cbFilterRange1, cbFilterRange2);
            }
            // The four stored-taps flags on the shared unit filters are cleared each time the
            // window opens.
            SignalConditionerCH1.Filter.TapsStoredFIRA1 = false;
            SignalConditionerCH1.Filter.TapsStoredFIRA2 = false;
            SignalConditionerCH2.Filter.TapsStoredFIRB1 = false;
            SignalConditionerCH2.Filter.TapsStoredFIRB2 = false;

            //********* CHANGING CONFIG MODE 
            MainWindow.Set_Config_Mode();

            // The events-per-revolution controls start hidden. The full-scale handlers show them
            // only for input "3" with a speed range.
            EventsPerRevHidden();

            //Config Progress
            progressTextChConfig.Visibility = Visibility.Hidden;
            // The progress bar and its text stay hidden until InProgress shows them at the start
            // of a send.
            progressBarChConfig.Visibility = Visibility.Hidden;
            filterProgressText = filterTapsCounter;
            currentCommandText = currentCommand;
            setUIVisibility(Visibility.Visible, filterProgressText, currentCommandText);
            
            //Attach Datasources
            cbInputSignal2.ItemsSource = InputSignalTypeItems;
            // These bindings use the list instances that exist now. Several Populate methods later
            // build new lists and rebind the combos.
            cbSensorOutput2.ItemsSource = SensorOutputItems;
            cbFilterRange2.ItemsSource = HighPassFilterItems;
            cbFSR2.ItemsSource = FullScaleRangeItems;
            cbEventsRev2.ItemsSource = PulsesPerRevItems;
            // Both event combos start on the same PulsesPerRevItems list; PopulatePulsesPerRev and
            // PopulatePulsesPerRev2 later give each its own list.
            cbEventsRev1.ItemsSource = PulsesPerRevItems;
            cbchannel2ID.ItemsSource = chidItems;

            // Channel 1's IDs must be loaded before CH1Only and CH2Compatible are asked and before
            // PopulateChannel1 selects combo entries matching them.
            ChannelConfig(ModelCh1, SignalConditionerCH1, "1");

            // Single-channel unit: channel 2 is forced out of impact mode, and its ID combo,
            // options and enable button are disabled or hidden.
            if (SignalConditionerCH1.CH1Only())
            {
                ConfigCH2.ImpactMode = false;
                ImpactMode2Set = false;
                cbchannel2ID.IsEnabled = false;
                cbchannel2ID.Foreground = Brushes.Gray;
                OptionsEnabled(false, (int)Channels.CH2);
                setUIVisibility(Visibility.Hidden, ImpactTextCh2, EnableBtn);
                SeparateChan.IsEnabled = false;
                PopulateChannel1();
                // chidItems holds the numbers 1 to 99, so index chidNo1 - 1 selects that number.
                // Example: chidNo1 = 4 gives index 3, showing 4.
                if (PopulateCHIDNumbers())
                {
                    cbchannel1ID.ItemsSource = chidItems;
                    cbchannel1ID.SelectedIndex = chidNo1 - 1;
                }
                ImpactTextCh1.Visibility = ConfigCH1.ImpactMode ? Visibility.Visible : Visibility.Hidden;
                ImpactTextCh1.Text = $@"Impact Enabled - CH{chidNo1}";
                // In impact mode the channel's input type and filter cannot be changed;
                // OptionsEnabled keeps these two out of its foreground changes.
                if (ConfigCH1.ImpactMode)
                {
                    setUIEnabledStatus(false, cbInputSignal1, cbFilterRange1);
                    setUIForeground(Brushes.Gray, cbInputSignal1, cbFilterRange1);
                }
            }
            else if (SignalConditionerCH1.CH2Compatible())
            {
                // On a two-channel unit, channel 2's IDs are loaded from ModelCh2 before channel
                // 1's combos are filled. Channel 1's handlers read channel 2 state.
                ChannelConfig(ModelCh2, SignalConditionerCH2, "2");
                PopulateChannel1();
                if (PopulateCHIDNumbers())
                {
                    cbchannel1ID.ItemsSource = chidItems;
                    cbchannel1ID.SelectedIndex = chidNo1 - 1;
                }
                ImpactTextCh1.Visibility = ConfigCH1.ImpactMode ? Visibility.Visible : Visibility.Hidden;
                ImpactTextCh1.Text = $@"Impact Enabled - CH{chidNo1}";

                // Disabled channel 2: Ch2EnableMode = 2 means the next EnableBtn click lowers it
                // to 1, which runs the enable path in SetEnableInput.
                if (ConfigCH2.IsDisabled())
                {
                    cbchannel2ID.IsEnabled = false;
                    cbchannel2ID.Foreground = Brushes.Gray;
                    OptionsEnabled(false, (int)Channels.CH2);
                    ImpactTextCh2.Visibility = Visibility.Hidden;
                    SeparateChan.IsEnabled = false;
                    Ch2EnableMode = 2;
                    cbFilterRange2.SelectedIndex = -1;
                    sensorInput.Text = "";
                    ch2EnabledBox.Fill = UISetter.SetColor(UISetter.UIColors.DIMGRAY);

                    EnableBtn.Content = "Enable Channel 2";
                }
                else
                {
                    // Enabled channel 2: SecondChannelEnabled sets Ch2EnableMode to 1. The ID
                    // combo is bound and positioned before PopulateChannel2 fills the remaining
                    // combos.
                    SecondChannelEnabled();
                    SeparateChan.IsEnabled = true;
                    cbchannel2ID.ItemsSource = chidItems;
                    cbchannel2ID.SelectedIndex = chidNo2 - 1;
                    PopulateChannel2();
                    cbchannel2ID.IsEnabled = true;
                    cbchannel2ID.Foreground = Brushes.Black;
                    // The sensor mode is applied after PopulateChannel2, so single mode can copy
                    // channel 1's already selected input and sensor indices.
                    if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
                    {
                        SetSingleSensorInput();
                    }
                    else if (Ch2SensorConfigMode == (int)Ch2SensorModes.Dual)
                    {
                        SetDualSensorInput();
                    }

                    ImpactTextCh2.Visibility = ConfigCH2.ImpactMode ? Visibility.Visible : Visibility.Hidden;
                    ImpactTextCh2.Text = $@"Impact Enabled - CH{chidNo2}";
                }
                // Impact locking is applied last because the Populate calls above would otherwise
                // leave the combos enabled.
                if (ConfigCH1.ImpactMode)
                {
                    setUIEnabledStatus(false, cbInputSignal1, cbFilterRange1);
                    setUIForeground(Brushes.Gray, cbInputSignal1, cbFilterRange1);
                }
                if (ConfigCH2.ImpactMode)
                {
                    setUIEnabledStatus(false, cbInputSignal2, cbFilterRange2);
                    setUIForeground(Brushes.Gray, cbInputSignal2, cbFilterRange2);
                }
            }
        }

        /// <summary>
        /// Fills a NormevexUnit's IDs for one channel. Legacy firmware on a real unit reads them
        /// from fixed positions in the model string. Every other case reads them from the channel's
        /// MainWindow dictionary. Full-scale and sensor IDs get the first letter of the input-type
        /// description appended. Example: FS digits "502" with a description starting with "P" give
        /// FullScaleID "502P".
        /// </summary>
        private void ChannelConfig(string model, NormevexUnit unit, string channel)
        {
            if (VersionManager.LegacyFirmware && !SimulationMode)
            {
                if (channel == "1")
                {
                    // Channel 1 layout: channel ID at 0, input at 2, full scale at 4–6, high pass
                    // at 8, low pass at 10, sensor at 12–14, pulses at 16–17 and hazardous area at
                    // 19.
                    unit.InputID = model.Substring(2, 1);
                    unit.InputType = DataSettings.GetInputSignalTypeDescrip(unit.InputID);
                    unit.ChannelID = Convert.ToInt32(model.Substring(0, 1));
                    unit.HazardousID = model.Substring(19, 1);
                    unit.FullScaleID = model.Substring(4, 3) + unit.InputType.Substring(0, 1);
                    unit.HighPassID = model.Substring(8, 1);
                    unit.LowPassID = model.Substring(10, 1);
                    unit.SensorOutputID = model.Substring(12, 3) + unit.InputType.Substring(0, 1);
                    unit.PulseID = model.Substring(16, 2);
                }
                else
                {
                    // Channel 2's string has no channel-ID prefix or hazardous field. The same
                    // fields sit two characters earlier: input at 0, full scale at 2–4, pulses at
                    // 14–15.
                    unit.InputID = model.Substring(0, 1);
                    unit.InputType = DataSettings.GetInputSignalTypeDescrip(unit.InputID);
                    unit.FullScaleID = model.Substring(2, 3) + unit.InputType.Substring(0, 1);
                    unit.HighPassID = model.Substring(6, 1);
                    unit.LowPassID = model.Substring(8, 1);
                    unit.SensorOutputID = model.Substring(10, 3) + unit.InputType.Substring(0, 1);
                    unit.PulseID = model.Substring(14, 2);
                }

                // Accelerometer ranges whose three digits parse to 3 or less get the suffix "I".
                // Example: "002" becomes "002I". Elsewhere a FullScaleID containing "I" is treated
                // as impact mode.
                if (unit.AccelerometerInput() && int.Parse(unit.FullScaleID.Substring(0, 3)) <= 3)
                {
                    unit.FullScaleID = unit.FullScaleID.Substring(0, 3) + "I";
                }
            }
            else if (!VersionManager.LegacyFirmware || SimulationMode)
            {
                // The first branch handles only legacy firmware outside simulation. So every other
                // case reaches this one, including legacy firmware in simulation mode.
                var configDictionary = channel == "1" ? MainWindow.ConfigDictCH1
                    : MainWindow.ConfigDictCH2;

                // Only channel 1's dictionary is read for the channel configuration and hazardous
                // area. Channel 2 keeps whatever those fields held.
                if (channel == "1")
                {
                    unit.ChannelID = Convert.ToInt32(configDictionary["chConfig"]);
                    unit.HazardousID = configDictionary["hazArea"];
                }

                unit.InputID = configDictionary["inSignal"];
                unit.InputType = DataSettings.GetInputSignalTypeDescrip(unit.InputID);
                
                unit.FullScaleID = configDictionary["fsRange"] + unit.InputType.Substring(0, 1);
                // On newer firmware the impact suffix depends on the unit's impact setting, not on
                // the range value.
                if (unit.AccelerometerInput() && unit.IsImpact()) {
                    unit.FullScaleID = unit.FullScaleID.Substring(0, 3) + "I";
                }

                // The band-pass halves are stored both on the unit and on its Filter object.
                // FilterRangeIndex and the channel-2 enable paths read the unit copies.
                unit.HighPassID = configDictionary["bpHigh"];
                unit.LowPassID = configDictionary["bpLow"];
                unit.Filter.HighPassID = configDictionary["bpHigh"];
                unit.Filter.LowPassID = configDictionary["bpLow"];
                unit.SensorOutputID = configDictionary["sensIn"] + unit.InputType.Substring(0, 1);
                unit.PulseID = configDictionary["pulseRev"];
            }
        }

        /// <summary>
        /// Shows channel 2 as enabled and sets Ch2EnableMode to 1, so the next EnableBtn click
        /// takes the disable path.
        /// </summary>
        public void SecondChannelEnabled()
        {
            ch2EnabledBox.Fill = UISetter.SetColor(UISetter.UIColors.GREEN);
            AccessKeyEnableBtn.Visibility = Visibility.Hidden;
            EnableBtn.Visibility = Visibility.Visible;
            EnableBtn.Content = "Disable Channel " + MainWindow.Get_ChannelDisplayedNumeral("ch2");
            Ch2EnableMode = 1;
        }

        # region Channel 1 methods

        /// <summary>
        /// Rebuilds channel 1's dependent lists for the chosen input type, then resets them to
        /// defaults. SelectedValue is formatted with string.Format, which turns null into an empty
        /// string.
        /// </summary>
        private void CbInputSignal1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbInputSignal1.SelectedValue != null)
            {
                // For input "3", PopulateFS picks its subset by cbSensorOutput1.SelectedIndex.
                // CbSensorOutput1_SelectionChanged calls PopulateFS again whenever the sensor
                // selection changes, so the full-scale list keeps up with the sensor default
                // chosen below.
                PopulateSensorOutput(string.Format("{0}", cbInputSignal1.SelectedValue));
                PopulateFS(string.Format("{0}", cbInputSignal1.SelectedValue));

                if (BackwardsCompatible)
                {
                    PopulateHPFilter(string.Format("{0}", cbInputSignal1.SelectedValue));
                    PopulateLPFilter(string.Format("{0}", cbInputSignal1.SelectedValue));
                }

                // Only input "3" gets an events list. For other inputs channel 1's events combo is
                // hidden and disabled.
                if (string.Format("{0}", cbInputSignal1.SelectedValue) == "3")
                {
                    PopulatePulsesPerRev(string.Format("{0}", cbInputSignal1.SelectedValue));
                }
                else
                {
                    cbEventsRev1.Visibility = Visibility.Hidden;
                    cbEventsRev1.IsEnabled = false;
                    // The events label is shared by both channels. It is hidden only if channel 2
                    // is not showing a speed range, that is, its input is not "3" or its range
                    // code is 78 or less.
                    if (cbInputSignal2.SelectedValue != null && (string.Format("{0}", cbInputSignal2.SelectedValue) != "3" ||
                        int.Parse(string.Format("{0}", cbFSR2.SelectedValue).Substring(0, 3)) <= 78))
                    {
                        eventsPerRevText.Visibility = Visibility.Hidden;
                    }
                }
                // A new input type resets sensor and full scale to their first entries. During
                // construction PopulateCurrentValuesCH1 runs after this and restores the unit's
                // stored values.
                PopulateCh1DefaultValues();
                if (SignalConditionerCH1.CH2Compatible())
                {
                    if (ConfigCH2.IsEnabled() && Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
                    {
                        // PopulateChannel1 gave InputSignalTypeItems a new list, so channel 2 is
                        // pointed at it again before the index is copied. Both combos must hold the
                        // same list for the index to mean the same input.
                        cbInputSignal2.ItemsSource = InputSignalTypeItems;
                        cbInputSignal2.SelectedIndex = cbInputSignal1.SelectedIndex;
                    }
                }
            }

            // Any input change hides the impact label, even in the early return cases of the
            // filter handler.
            setUIVisibility(Visibility.Hidden, ImpactTextCh1);
        }

        //Full Scale Change
        private void CbFSR1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only input "3" reacts to a full-scale change; other inputs never show the events
            // combo.
            if (cbFSR1.SelectedValue != null && cbInputSignal1.SelectedValue.ToString() == "3")
            {
                //If speed selected, populate events per revolution
                if (int.Parse(cbFSR1.SelectedValue.ToString().Substring(0, 3)) > 78)
                {
                    // Speed range: the events list is cut to the size allowed for this range code.
                    // Example: "502P" shows entries 1 to 52 of PulsesPerRevItems, and index 0 is
                    // the first of them.
                    setUIVisibility(Visibility.Visible, eventsPerRevText, cbEventsRev1);
                    setUIEnabledStatus(true, cbEventsRev1);
                    PopulatePulsesRange(cbFSR1.SelectedValue.ToString());
                    cbEventsRev1.SelectedIndex = 0; // set 1 event per rev
                }
                else
                {
                    // Non-speed range: channel 1's events combo goes away, but the shared label
                    // stays if channel 2 still shows a speed range.
                    cbEventsRev1.Visibility = Visibility.Hidden;
                    cbEventsRev1.IsEnabled = false;
                    if (SignalConditionerCH1.CH2Compatible() && cbInputSignal2.SelectedValue != null)
                    {
                        eventsPerRevText.Visibility = (string.Format("{0}", cbInputSignal2.SelectedValue) == "3" &&
                                                 int.Parse(string.Format("{0}", cbFSR2.SelectedValue).Substring(0, 3)) > 78) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else if (SignalConditionerCH1.CH1Only())
                    {
                        eventsPerRevText.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        //Frequency Response CH1
        private void CbFilterRange1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When both channels are enabled and the two chosen filters have different decimation
            // values, channel 2's list is cut to channel 1's decimation and its first entry is
            // selected. Example: channel 1 decimation 2 against channel 2 decimation 0 gives the
            // note, and channel 2 offers only decimation-2 filters.
            if (cbFilterRange1.SelectedValue != null)
            {

                if (SignalConditionerCH1.CH2Compatible() && ConfigCH2.IsEnabled())
                {
                    var ch1 = (Filtervalues)cbFilterRange1.SelectedItem;
                    if (cbFilterRange2.SelectedItem != null)
                    {
                        var ch2 = (Filtervalues)cbFilterRange2.SelectedItem;
                        // If only channel 1 is in impact mode, channel 2's list is left as it is
                        // and no note is shown.
                        if (ConfigCH1.ImpactMode && !ConfigCH2.ImpactMode)
                        {
                            return;
                        }
                        if (ch1.DecimationValue != ch2.DecimationValue)
                        {
                            MessageBox.Show("NOTE: Changing the filter on Channel " + cbchannel1ID.SelectedValue +
                                            " will\nlimit the options for filters on Channel " + cbchannel2ID.SelectedValue,
                                "Filter Options", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            PopulateFiltersCh2(ch1.DecimationValue);
                            cbFilterRange2.SelectedIndex = 0;
                        }
                    }
                }
                Console.WriteLine($@"CH1 SELECTED FILTER RANGE - {cbFilterRange1.SelectedValue}");
            }
        }

        //Sensor Output 1
        private void CbSensorOutput1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbSensorOutput1.SelectedValue != null)
            {
                Console.WriteLine($@"CH1 SELECTED SENSOR OUT - {cbSensorOutput1.SelectedValue}");

                // For input "3", the full-scale subset depends on the sensor index, so it is
                // rebuilt here.
                if (cbInputSignal1.SelectedValue.ToString() == "3")
                {
                    PopulateFS(cbInputSignal1.SelectedValue.ToString());
                }

                //SensorInput Single
                if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single && ConfigCH2.IsEnabled())
                {
                    // Single-sensor mode with channel 2 enabled keeps channel 2's sensor on the
                    // same index.
                    cbSensorOutput2.SelectedIndex = cbSensorOutput1.SelectedIndex;
                }
            }
        }

        //Events CH1
        private void CbEventsRev1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbEventsRev1.SelectedValue != null)
            {
                Console.WriteLine($@"CH1 SELECTED EVENTS - {cbEventsRev1.SelectedValue}");
            }
        }

        /// <summary>
        /// Applies the indices found while the lists were built, restoring the unit's stored
        /// settings. In backwards-compatible mode the high-pass and low-pass IDs are used directly
        /// as indices: HighPassID "2" selects index 2.
        /// </summary>
        private void PopulateCurrentValuesCH1()
        {
            if (BackwardsCompatible)
            {
                cbHPFilter1.SelectedIndex = Convert.ToInt32(SignalConditionerCH1.HighPassID);
                cbLPFilter1.SelectedIndex = Convert.ToInt32(SignalConditionerCH1.LowPassID);
            }
            else
            {
                cbFilterRange1.SelectedIndex = FilterRangeIndex(FilteritemsCh1, SignalConditionerCH1);
            }
            if (SignalConditionerCH1.Impact.Enabled)
            {
                // Impact units show the full-scale entries through their second description.
                cbFSR1.DisplayMemberPath = "Description2";
            }
            // Sensor is set before full scale. For input "3" a sensor change reruns PopulateFS,
            // which resets cbFSR1 to index 0, and FSIndexCH1 is applied only after that.
            cbSensorOutput1.SelectedIndex = SensorIOIndexCH1;
            cbFSR1.SelectedIndex = FSIndexCH1;
            cbEventsRev1.SelectedIndex = PulseIndexCH1;
        }

        /// <summary>
        /// Unlike the other defaults, the filter range still goes back to the unit's current
        /// band-pass, not to the first entry.
        /// </summary>
        private void PopulateCh1DefaultValues()
        {
            if (BackwardsCompatible)
            {
                cbHPFilter1.SelectedIndex = 0;
                cbLPFilter1.SelectedIndex = 0;
            }
            else
            {
                cbFilterRange1.SelectedIndex = FilterRangeIndex(FilteritemsCh1, SignalConditionerCH1);
            }

            cbSensorOutput1.SelectedIndex = 0;
            cbFSR1.SelectedIndex = 0;
        }

        # endregion

        # region Channel 2 methods

        /// <summary>
        /// Channel 2's version of the input cascade. In single-sensor mode it ends by copying
        /// channel 1's choices; in dual mode it takes defaults.
        /// </summary>
        private void CbInputSignal2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbInputSignal2.SelectedValue != null)
            {
                PopulateSensorInOut2(cbInputSignal2.SelectedValue.ToString());
                PopulateFS2(cbInputSignal2.SelectedValue.ToString());

                if (BackwardsCompatible)
                {
                    PopulateHPFilter2(cbInputSignal2.SelectedValue.ToString());
                    PopulateLPFilter2(cbInputSignal2.SelectedValue.ToString());
                }
                else
                {
                    // Channel 2's filter list is cut to the decimation of channel 1's selected
                    // filter, so channel 1 must have a filter chosen at this point.
                    var filter1setting = (Filtervalues)cbFilterRange1.SelectedItem;
                    PopulateFiltersCh2(filter1setting.DecimationValue);
                }
                if (cbInputSignal2.SelectedValue.ToString() == "3")
                {
                    PopulatePulsesPerRev2(cbInputSignal2.SelectedValue.ToString());
                }
                else
                {
                    cbEventsRev2.Visibility = Visibility.Hidden;
                    // The shared events label is hidden only if channel 1 is not showing a speed
                    // range.
                    if (cbInputSignal1.SelectedValue != null && (cbInputSignal1.SelectedValue.ToString()
                        != "3" || int.Parse(cbFSR1.SelectedValue.ToString().Substring(0, 3)) <= 78))
                    {
                        eventsPerRevText.Visibility = Visibility.Hidden;
                    }
                }
                // Single-sensor mode copies channel 1's filter, sensor and full scale; dual mode
                // resets channel 2 to its own defaults.
                if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
                {
                    PopulateSingleSensorModeValuesCH2();
                }
                else
                {
                    PopulateCh2DefaultValues();
                }
            }
            ImpactTextCh2.Visibility = Visibility.Hidden;
        }

        //Full Scale Change
        private void CbFSR2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbFSR2.SelectedValue != null)
            {
                Console.WriteLine($@"CH2 SELECTED FSR - {cbFSR2.SelectedValue}");
                //If speed selected, populate events per revolution
                if (cbInputSignal2.SelectedValue.ToString() == "3")
                {
                    if (int.Parse(cbFSR2.SelectedValue.ToString().Substring(0, 3)) > 78)
                    {
                        setUIVisibility(Visibility.Visible, eventsPerRevText, cbEventsRev2);
                        PopulatePulsesRange2(cbFSR2.SelectedValue.ToString());
                        cbEventsRev2.SelectedIndex = 0; // set 1 event per rev
                    }
                    else
                    {
                        // The shared label follows channel 1 once channel 2 stops showing a speed
                        // range.
                        cbEventsRev2.Visibility = Visibility.Hidden;
                        if (cbInputSignal1.SelectedValue != null)
                            eventsPerRevText.Visibility = (string.Format("{0}", cbInputSignal1.SelectedValue) == "3" && int.Parse(string.Format("{0}", cbFSR1.SelectedValue).Substring(0, 3)) > 78) ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }
        }

        //Frequency Response CH2
        private void CbFilterRange2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbFilterRange2.SelectedValue != null)
            {
                Console.WriteLine($@"CH2 SELECTED FILTER RANGE - {cbFilterRange2.SelectedValue}");
            }
        }


        //Sensor Output 2
        private void CbSensorOutput2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbSensorOutput2.SelectedValue != null)
            {
                Console.WriteLine($@"CH2 SELECTED SENSOR OUT - {cbSensorOutput2.SelectedValue}");
                // Channel 2's full-scale subset also depends on its sensor index, so it is rebuilt
                // on each sensor change for input "3".
                if (cbInputSignal2.SelectedValue.ToString() == "3") PopulateFS2(cbInputSignal2.SelectedValue.ToString());
            }
        }

        //Events CH 2
        private void CbEventsRev2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbEventsRev2.SelectedValue != null) Console.WriteLine($@"CH2 SELECTED EVENTS - {cbEventsRev2.SelectedValue}");
        }

        /// <summary>
        /// Defaults for dual mode. Channel 2 also resets its events combo, which channel 1's
        /// defaults do not touch.
        /// </summary>
        private void PopulateCh2DefaultValues()
        {
            if (BackwardsCompatible)
            {
                cbHPFilter2.SelectedIndex = 0;
                cbLPFilter2.SelectedIndex = 0;
            }
            else
            {
                cbFilterRange2.SelectedIndex = FilterRangeIndex(FilterRangeListCh2, SignalConditionerCH2);
            }
            cbSensorOutput2.SelectedIndex = 0;
            cbFSR2.SelectedIndex = 0;
            cbEventsRev2.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the position of the unit's "HighPassID-LowPassID" in the list, after sorting it
        /// the same way as SortFilters so the index matches what the combo shows. Example: HP "1",
        /// LP "2" and sorted IDs "0-0", "1-2", "2-3" give 1. With no match the loop runs to the end
        /// and returns the item count.
        /// </summary>
        private int FilterRangeIndex(List<Filtervalues> list, NormevexUnit unit)
        {
            // "No Filter" entries have RangeStart and RangeEnd 0, so they sort to the front. Ties
            // on RangeStart are ordered by RangeEnd.
            List<Filtervalues> SortedList = new ObservableCollection<Filtervalues>(list
                .OrderBy(item => item.RangeStart)
                .ThenBy(item => item.RangeEnd)).ToList();
            int index = 0;
            foreach (var v in SortedList)
            {
                if (v.BandPassID == $"{unit.HighPassID}-{unit.LowPassID}")
                {
                    break;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// A new input-type list is bound each time. The filter list is built before the input
        /// index is set because the input handler's defaults select a filter from it.
        /// </summary>
        private void PopulateChannel1()
        {
            InputSignalTypeItems = DataSettings.GetInputSignalTypeList();
            cbInputSignal1.ItemsSource = InputSignalTypeItems;
            if (!BackwardsCompatible) PopulateFilters();
            // InputID is 1-based. "1" selects index 0, and this assignment fires
            // CbInputSignal1_SelectionChanged.
            cbInputSignal1.SelectedIndex = Convert.ToInt32(SignalConditionerCH1.InputID) - 1;
            // Runs after the handler above has reset the combos to defaults, putting back the
            // unit's stored values.
            PopulateCurrentValuesCH1();
        }

        /// <summary>
        /// Builds channel 1's full-scale list from Settings for the input type, the current range
        /// code and the impact setting. Input "3" shows fixed slices chosen by sensor index and
        /// unit system. Other inputs show the whole list, minus eight codes when relays lack two
        /// decimal places. It also records the index of the unit's current FullScaleID.
        /// </summary>
        private void PopulateFS(string inputType)
        {
            try
            {
                FullScaleRangeItems = DataSettings.GetFullScaleRangeList(inputType,
                    SignalConditionerCH1.FullScaleID.Substring(0, 3), SignalConditionerCH1.Impact.Enabled);
                FullScaleRangeItemsShown = new List<Itemvalues>();
                if (cbInputSignal1.SelectedValue.ToString() == "3")
                {
                    // Sensor index 0, metric: entries 0–10, 13 and 15–29, so 27 items. Imperial:
                    // 0–9, 12 and 14–28, so 26 items. The source list must hold 30 or 29 entries,
                    // or GetRange throws and the catch below reports it. Any other sensor index
                    // adds nothing, leaving the list empty.
                    switch (cbSensorOutput1.SelectedIndex)
                    {
                        case 0:
                            if (UserSettings.MetricUnits)
                            {
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 11));
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(13, 1));
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(15, 15));
                            }
                            else
                            {
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 10));
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(12, 1));
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(14, 15));
                            }


                            break;
                        // Sensor index 1, metric: entries 0–14 and 17–29, so 28 items. Imperial:
                        // 0–13 and 16–28, so 27 items.
                        case 1:
                            if (UserSettings.MetricUnits)
                            {
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 15));
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(17, 13));
                            }
                            else
                            {
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 14));
                                FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(16, 13));
                            }

                            break;
                    }

                    // For input "3" the first entry is selected whenever the list is rebuilt.
                    cbFSR1.SelectedIndex = 0;
                }
                else
                {
                    FullScaleRangeItemsShown = FullScaleRangeItems.ToList();
                    if (!VersionManager.RelaysTwoDecimalPlaces)
                    {
                        // Codes are compared with each item's Value, so the list loses those
                        // entries before the index search below.
                        List<string> fsrsToRemove = new List<string>() { "110A", "111A", "140A", "141A", "310A", "311A", "340A", "341A" };
                        FullScaleRangeItemsShown.RemoveAll(item => fsrsToRemove.Contains(item.Value));
                    }
                }

                cbFSR1.ItemsSource = FullScaleRangeItemsShown;
                // The index is taken from the list actually bound. If FullScaleID is not in it,
                // FSIndexCH1 keeps its earlier value.
                for (var i = 0; i < FullScaleRangeItemsShown.Count; i++)
                {
                    if (SignalConditionerCH1.FullScaleID == FullScaleRangeItemsShown[i].Value)
                    {
                        FSIndexCH1 = i;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show($@"ERROR populating full scale range {e}", "Error");
            }
        }

        /// <summary>
        /// Binds a new ObservableCollection sorted by range start, then end. The list passed in
        /// keeps its original order, which is why FilterRangeIndex sorts again.
        /// </summary>
        private void SortFilters(ComboBox filterCB, List<Filtervalues> filterList)
        {
            filterCB.ItemsSource = new ObservableCollection<Filtervalues>(filterList
                .OrderBy(item => item.RangeStart)
                .ThenBy(item => item.RangeEnd));
        }

        /// <summary>
        /// Turns each FilterRangeList entry into a channel 1 combo item. "No Filter" is always
        /// added, with ranges 0 and 0. For the others, the first space-separated token of each
        /// range string must parse as an integer, or the catch below reports it. Legacy firmware on
        /// a real unit drops decimation 7. Impact mode keeps only decimation 0.
        /// </summary>
        private void PopulateFilters()
        {
            try
            {
                foreach (var c in FilterRangeList)
                {
                    if (c.RangeStart == "No Filter" && c.RangeEnd == "No Filter")
                    {
                        FilteritemsCh1.Add(new Filtervalues()
                        {
                            ID = c.ID,
                            BandPassID = c.BandPassID,
                            Description = "No Filter",
                            DecimationValue = c.Decimation,
                            RangeStart = 0,
                            RangeEnd = 0
                        });
                        continue;
                    }

                    if (VersionManager.LegacyFirmware && !SimulationMode && c.Decimation == 7)
                        continue;

                    if (ConfigCH1.ImpactMode)
                    {
                        if (c.Decimation == 0)
                        {
                            FilteritemsCh1.Add(new Filtervalues()
                            {
                                ID = c.ID,
                                BandPassID = c.BandPassID,
                                Description = $"{c.RangeStart} to {c.RangeEnd}",
                                DecimationValue = c.Decimation,
                                RangeStart = int.Parse(c.RangeStart.Split()[0].Trim()),
                                RangeEnd = int.Parse(c.RangeEnd.Split()[0].Trim())
                            });
                        }
                    }
                    else
                    {
                        FilteritemsCh1.Add(new Filtervalues()
                        {
                            ID = c.ID,
                            BandPassID = c.BandPassID,
                            Description = $"{c.RangeStart} to {c.RangeEnd}",
                            DecimationValue = c.Decimation,
                            RangeStart = int.Parse(c.RangeStart.Split()[0].Trim()),
                            RangeEnd = int.Parse(c.RangeEnd.Split()[0].Trim())
                        });
                    }
                }

                // The unsorted list is bound first, and SortFilters immediately replaces it with
                // the sorted copy.
                cbFilterRange1.ItemsSource = FilteritemsCh1;
                SortFilters(cbFilterRange1, FilteritemsCh1);
                Console.WriteLine(@"Filter1Grid source attached");
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"ERROR in Filter Range drop down" + ex, "Error");
            }
        }

        /// <summary>
        /// Binds the sensor list for the input type and records where channel 1's stored sensor ID
        /// sits. Without a match SensorIOIndexCH1 keeps its earlier value.
        /// </summary>
        private void PopulateSensorOutput(string inputType)
        {
            SensorOutputItems = DataSettings.GetSensorOutputList(inputType);
            cbSensorOutput1.ItemsSource = SensorOutputItems;
            for (var i = 0; i < SensorOutputItems.Count; i++)
            {
                if (SignalConditionerCH1.SensorOutputID == SensorOutputItems[i].Value)
                {
                    SensorIOIndexCH1 = i;
                    break;
                }
            }
        }

        private void PopulatePulsesPerRev(string inputType)
        {
            PulsesPerRevItems = DataSettings.GetPulsesPerRevList(inputType);
            // The full list is bound first. PopulatePulsesRange replaces it with a slice only for
            // the speed codes it knows; for other codes maxCount is 0 and the loop below does not
            // run.
            cbEventsRev1.ItemsSource = PulsesPerRevItems;
            // The slice depends on the unit's stored full-scale code, not on the current combo
            // choice.
            var maxCount = PopulatePulsesRange(SignalConditionerCH1.FullScaleID);
            for (var i = 1; i <= maxCount; i++)
            {
                if (int.Parse(SignalConditionerCH1.PulseID) == int.Parse(PulsesPerRevItems[i].Value))
                {
                    // The combo shows PulsesPerRevItems.GetRange(1, maxCount), entries 1 to
                    // maxCount of the full list, which is what this loop searches. So full-list
                    // position i is combo index i - 1: a match at PulsesPerRevItems[5] selects
                    // combo index 4.
                    PulseIndexCH1 = i - 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Only speed codes (suffix P) are handled. Each case shows entries 1 to n of
        /// PulsesPerRevItems, so PulsesPerRevItems must hold at least n + 1 items. For "502P" that
        /// is 53 items, shown as combo indices 0 to 51. Any other code leaves ItemsSource untouched
        /// and returns 0.
        /// </summary>
        private int PopulatePulsesRange(string fullscalerange)
        {
            var maxCount = 0;
            // Codes are matched exactly, suffix letter included.
            switch (fullscalerange)
            {
                // Rev Speeds - populate events per revolution
                case "501P":
                case "202P":
                case "362P":
                    // GetRange returns a new list, so later replacing PulsesPerRevItems does not
                    // change what the combo shows.
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 99);
                    maxCount = 99;
                    break;
                case "402P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 95);
                    maxCount = 95;
                    break;
                case "502P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 52);
                    maxCount = 52;
                    break;
                case "602P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 47);
                    maxCount = 47;
                    break;
                case "752P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 38);
                    maxCount = 38;
                    break;
                case "103P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 31);
                    maxCount = 31;
                    break;
                case "153P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 25);
                    maxCount = 25;
                    break;
                case "503P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 19);
                    maxCount = 19;
                    break;
                case "603P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 12);
                    maxCount = 12;
                    break;
                case "753P":
                case "104P":
                    cbEventsRev1.ItemsSource = PulsesPerRevItems.GetRange(1, 3);
                    maxCount = 3;
                    break;
            }

            return maxCount;
        }

        #endregion

        # region Channel 2 methods

        private void PopulateChannel2()
        {
            InputSignalTypeItems = DataSettings.GetInputSignalTypeList();
            cbInputSignal2.ItemsSource = InputSignalTypeItems;
            // Single-sensor mode copies channel 1's input index. Dual mode uses the unit's 1-based
            // InputID. Any other mode leaves the selection as it is.
            if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
            {
                cbInputSignal2.SelectedIndex = cbInputSignal1.SelectedIndex;
            }
            else if (Ch2SensorConfigMode == (int)Ch2SensorModes.Dual)
            {
                cbInputSignal2.SelectedIndex = Convert.ToInt32(SignalConditionerCH2.InputID) - 1;
            }
            
            // Restores the stored values after the input handler's defaults, as PopulateChannel1
            // does for channel 1.
            PopulateCurrentValuesCH2();
        }

        /// <summary>
        /// Channel 2's full-scale list, with the same slices as PopulateFS. It drops no codes for
        /// relay precision and has no try/catch, so a too-short list throws to the caller.
        /// </summary>
        private void PopulateFS2(string inputType)
        {
            FullScaleRangeItems = DataSettings.GetFullScaleRangeList(inputType,
                SignalConditionerCH2.FullScaleID.Substring(0, 3), SignalConditionerCH2.Impact.Enabled);
            FullScaleRangeItemsShown = new List<Itemvalues>();

            if (cbInputSignal2.SelectedValue.ToString() == "3")
            {
                switch (cbSensorOutput2.SelectedIndex)
                {
                    case 0:
                        if (UserSettings.MetricUnits)
                        {
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 11));
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(13, 1));
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(15, 15));
                        }
                        else
                        {
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 10));
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(12, 1));
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(14, 15));
                        }

                        break;
                    case 1:
                        if (UserSettings.MetricUnits)
                        {
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 15));
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(17, 13));
                        }
                        else
                        {
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(0, 14));
                            FullScaleRangeItemsShown.AddRange(FullScaleRangeItems.GetRange(16, 13));
                        }
                        break;
                }
                cbFSR2.SelectedIndex = 0;
            }
            else
            {
                FullScaleRangeItemsShown = FullScaleRangeItems.ToList();
            }

            cbFSR2.ItemsSource = FullScaleRangeItemsShown;
            // If channel 2's FullScaleID is not in the list, FSIndexCH2 keeps its earlier value.
            for (var i = 0; i < FullScaleRangeItemsShown.Count; i++)
            {
                if (SignalConditionerCH2.FullScaleID == FullScaleRangeItemsShown[i].Value)
                {
                    FSIndexCH2 = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Binds channel 2's sensor list and records the index of its stored sensor ID, keeping the
        /// earlier index if none matches.
        /// </summary>
        private void PopulateSensorInOut2(string inputType)
        {
            SensorOutputItems = DataSettings.GetSensorOutputList(inputType);
            cbSensorOutput2.ItemsSource = SensorOutputItems;
            for (var i = 0; i < SensorOutputItems.Count; i++)
            {
                if (SignalConditionerCH2.SensorOutputID == SensorOutputItems[i].Value)
                {
                    SensorIOIndexCH2 = i;
                    break;
                }
            }
        }

        private void PopulatePulsesPerRev2(string inputType)
        {
            PulsesPerRevItems = DataSettings.GetPulsesPerRevList(inputType);
            cbEventsRev2.ItemsSource = PulsesPerRevItems;
            // Same one-entry offset as channel 1: for a speed code the combo shows entries 1 to
            // maxCount, and other codes leave the full list bound.
            var maxCount = PopulatePulsesRange2(SignalConditionerCH2.FullScaleID);
            for (var i = 1; i <= maxCount; i++)
            {
                if (int.Parse(SignalConditionerCH2.PulseID) == int.Parse(PulsesPerRevItems[i].Value))
                {
                    // Same one-entry offset as channel 1: the combo starts at PulsesPerRevItems[1],
                    // so full-list position i becomes combo index i - 1.
                    PulseIndexCH2 = i - 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Builds channel 2's filter list. If either channel is in impact mode, only decimation 0
        /// is kept whatever the argument. Otherwise only entries whose decimation equals
        /// decimationValue are kept. "No Filter" passes only if its decimation qualifies, and no
        /// decimation is dropped for legacy firmware.
        /// </summary>
        private void PopulateFiltersCh2(int decimationValue)
        {
            var CH2Filters = new List<Filtervalues>();
            try
            {
                foreach (var i in FilterRangeList)
                {
                    if (ConfigCH1.ImpactMode || ConfigCH2.ImpactMode)
                    {
                        if (i.Decimation == 0 && i.Decimation == 0)
                        {
                            if (i.RangeStart == "No Filter" && i.RangeEnd == "No Filter")
                            {
                                CH2Filters.Add(new Filtervalues()
                                {
                                    ID = i.ID,
                                    BandPassID = i.BandPassID,
                                    Description = "No Filter",
                                    DecimationValue = i.Decimation,
                                    RangeStart = 0,
                                    RangeEnd = 0
                                });
                            }
                            else
                            {
                                CH2Filters.Add(new Filtervalues()
                                {
                                    ID = i.ID,
                                    BandPassID = i.BandPassID,
                                    Description = $"{i.RangeStart} to {i.RangeEnd}",
                                    DecimationValue = i.Decimation,
                                    RangeStart = int.Parse(i.RangeStart.Split()[0].Trim()),
                                    RangeEnd = int.Parse(i.RangeEnd.Split()[0].Trim())
                                });
                            }
                        }
                    }
                    else
                    {
                        if (i.Decimation == decimationValue)
                        {
                            if (i.RangeStart == "No Filter" && i.RangeEnd == "No Filter")
                            {
                                CH2Filters.Add(new Filtervalues()
                                {
                                    ID = i.ID,
                                    BandPassID = i.BandPassID,
                                    Description = "No Filter",
                                    DecimationValue = i.Decimation,
                                    RangeStart = 0,
                                    RangeEnd = 0
                                });
                            }
                            else
                            {
                                CH2Filters.Add(new Filtervalues()
                                {
                                    ID = i.ID,
                                    BandPassID = i.BandPassID,
                                    Description = $"{i.RangeStart} to {i.RangeEnd}",
                                    DecimationValue = i.Decimation,
                                    RangeStart = int.Parse(i.RangeStart.Split()[0].Trim()),
                                    RangeEnd = int.Parse(i.RangeEnd.Split()[0].Trim())
                                });
                            }
                        }
                    }
                }

                cbFilterRange2.ItemsSource = CH2Filters;
                SortFilters(cbFilterRange2, CH2Filters);
                // Stored so FilterRangeIndex searches the same entries the combo now shows.
                FilterRangeListCh2 = CH2Filters;
                Console.WriteLine(@"Filter2Grid source attached");
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"ERROR in Filter Range drop down - B" + ex, "Error");
            }
        }

        /// <summary>
        /// Channel 2's copy of the PopulatePulsesRange table: entries 1 to n of PulsesPerRevItems
        /// go to cbEventsRev2. Unknown codes return 0 and leave its ItemsSource as it is.
        /// </summary>
        private int PopulatePulsesRange2(string fullscalerange)
        {
            var maxCount = 0;
            switch (fullscalerange)
            {
                // Rev Speeds - populate events per revolution
                case "501P":
                case "202P":
                case "362P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 99);
                    maxCount = 99;
                    break;
                case "402P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 95);
                    maxCount = 95;
                    break;
                case "502P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 52);
                    maxCount = 52;
                    break;
                case "602P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 47);
                    maxCount = 47;
                    break;
                case "752P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 38);
                    maxCount = 38;
                    break;
                case "103P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 31);
                    maxCount = 31;
                    break;
                case "153P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 25);
                    maxCount = 25;
                    break;
                case "503P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 19);
                    maxCount = 19;
                    break;
                case "603P":
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 12);
                    maxCount = 12;
                    break;
                case "753P":
                case "104P":
                    maxCount = 3;
                    cbEventsRev2.ItemsSource = PulsesPerRevItems.GetRange(1, 3);
                    break;
            }

            return maxCount;
        }

        /// <summary>
        /// Restores channel 2's stored values in the same order as channel 1. The sensor is set
        /// before full scale, because a sensor change for input "3" resets cbFSR2 to index 0.
        /// </summary>
        private void PopulateCurrentValuesCH2()
        {
            if (BackwardsCompatible)
            {
                cbHPFilter2.SelectedIndex = Convert.ToInt32(SignalConditionerCH2.HighPassID);
                cbLPFilter2.SelectedIndex = Convert.ToInt32(SignalConditionerCH2.LowPassID);
            }
            else
            {
                cbFilterRange2.SelectedIndex = FilterRangeIndex(FilterRangeListCh2, SignalConditionerCH2);

            }
            if (SignalConditionerCH2.Impact.Enabled)
            {
                cbFSR2.DisplayMemberPath = "Description2";
            }
            cbSensorOutput2.SelectedIndex = SensorIOIndexCH2;
            cbFSR2.SelectedIndex = FSIndexCH2;
            cbEventsRev2.SelectedIndex = PulseIndexCH2;
        }

        private void PopulateDefaultValuesCH2()
        {
            // Index -1 clears every channel 2 selection. The handlers test SelectedValue for null
            // and do nothing.
            cbInputSignal2.SelectedIndex = -1;
            cbFSR2.SelectedIndex = -1;
            cbSensorOutput2.SelectedIndex = -1;
            cbEventsRev2.SelectedIndex = -1;
            if (BackwardsCompatible)
            {
                cbHPFilter2.SelectedIndex = -1;
                cbLPFilter2.SelectedIndex = -1;
            }
            else
            {
                cbFilterRange2.SelectedIndex = -1;
            }
        }

        private void PopulateSingleSensorModeValuesCH2()
        {
            if (BackwardsCompatible)
            {
                cbHPFilter2.SelectedIndex = cbHPFilter1.SelectedIndex;
                cbLPFilter2.SelectedIndex = cbLPFilter1.SelectedIndex;
            }
            else
            {
                // Filter and full scale are copied by value, which works even though each channel
                // has its own list instance. Sensor is copied by index.
                cbFilterRange2.SelectedValue = cbFilterRange1.SelectedValue;

            }
            cbSensorOutput2.SelectedIndex = cbSensorOutput1.SelectedIndex;
            cbFSR2.SelectedValue = cbFSR1.SelectedValue;

        }
        #endregion

        #endregion

        /// <summary>
        /// Closing is cancelled first and allowed again in two cases: when no send is running, or
        /// when a running send already has ConfigSet. Example: SendingConfig true and ConfigSet
        /// false shows the warning and keeps the window open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            if (SendingConfig)
            {
                MessageBox.Show("Configuration in progress. Please wait before closing.",
                    "Closing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                if (ConfigSet)
                {
                    e.Cancel = false;
                }
            }
            else
            {
                e.Cancel = false;
            }
        }

        private void InProgress()
        {
            // Only the progress parts go through the dispatcher. The rest touches controls
            // directly, so this must be called from the UI thread, as every caller here does.
            Dispatcher.Invoke(() =>
            {
                progressTextChConfig.Visibility = Visibility.Visible;
                progressBarChConfig.Visibility = Visibility.Visible;
                filterTapsCounter.Visibility = Visibility.Visible;
                progressBarChConfig.Value = 0;
            });
            // Every control that could start another command or change a selection is disabled
            // while the worker runs.
            setUIEnabledStatus(false, sendConfigBtn, cancelBtn, AccessKeyEnableBtn, EnableBtn, SeparateChan, cbchannel1ID);
            cbchannel1ID.Foreground = Brushes.Gray;
            OptionsEnabled(false, (int)Channels.CH1);
            if (SignalConditionerCH1.CH2Compatible())
            {
                OptionsEnabled(false, (int)Channels.CH2);
                cbchannel2ID.IsEnabled = false;
                cbchannel2ID.Foreground = Brushes.Gray;
            }
        }

        private void ResetProgress()
        {
            // Undoes InProgress. On two-channel units the current sensor mode is reapplied, so
            // single mode locks channel 2's input and sensor again.
            setUIVisibility(Visibility.Hidden, progressTextChConfig, progressBarChConfig);
            filterTapsCounter.Visibility = Visibility.Hidden;
            setUIEnabledStatus(true, cancelBtn, EnableBtn, cbchannel1ID, sendConfigBtn);
            setUIForeground(Brushes.Black, cbchannel1ID, cbEventsRev1);
            OptionsEnabled(true, (int)Channels.CH1);
            if (SignalConditionerCH1.CH2Compatible())
            {
                setUIEnabledStatus(true, cbchannel2ID, SeparateChan);
                setUIForeground(Brushes.Black, cbchannel2ID, cbEventsRev2);
                ch2EnabledBox.Fill = UISetter.SetColor(UISetter.UIColors.GREEN);
                if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
                {
                    SetSingleSensorInput();
                }
                else
                {
                    SetDualSensorInput();
                }
            }
            else if (SignalConditionerCH1.CH1Only())
            {
                // Single-channel units get the access-key button back.
                AccessKeyEnableBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Gets the unit password before commands are sent. RetrieveConfiguration calls it from a
        /// worker thread, so the dialog is shown through the application dispatcher. With a kept
        /// password no dialog is shown: the unlock command is written at once, with short pauses
        /// around it.
        /// </summary>
        private void PasswordHandler()
        {
            if (!UserSettings.KeepPassword)
            {
                Application.Current.Dispatcher.Invoke(new Action(()=> {
                    var authWindow = new PasswordWindow(serialPort);
                    authWindow.ShowDialog();
                    UserSettings.UserPassword = authWindow.ReceivedPassword;
                    UserSettings.KeepPassword = authWindow.KeepPassword;
                    UserSettings.SavedPassword = authWindow.SavedPassword;
                }));
            }
            else
            {
                UserSettings.UserPassword = true;
                Thread.Sleep(200);
                serialPort.Write("unlk " + UserSettings.SavedPassword + "\r");
                Thread.Sleep(100);
            }
        }

        private void EnableSingleSensorMode()
        {
            setUIEnabledStatus(false, cbInputSignal2, cbSensorOutput2);
            setUIForeground(Brushes.Gray, cbInputSignal2, cbSensorOutput2);
            // In single-sensor mode channel 2 follows channel 1's input and sensor. If channel 1
            // is in impact mode, filter and full scale are locked too.
            if (ConfigCH1.ImpactMode)
            {
                setUIEnabledStatus(false, cbFilterRange2, cbFSR2);
                setUIForeground(Brushes.Gray, cbFilterRange2, cbFSR2);
            }
            else
            {
                setUIEnabledStatus(true, cbFilterRange2, cbFSR2);
                setUIForeground(Brushes.Black, cbFilterRange2, cbFSR2);
            }
        }

        /// <summary>
        /// Enables or disables one channel's options and colours them black or gray. In impact mode
        /// only input, filter, full scale and sensor change state; only sensor and full scale
        /// change colour, and the events combo is left alone. Backwards-compatible mode also covers
        /// the high-pass/low-pass combos and their label.
        /// </summary>
        private void OptionsEnabled(bool SetEnabled, int Channel)
        {
            var disabledOption = SetEnabled ? Brushes.Black : Brushes.Gray;
            if (Channel == (int)Channels.CH1 && !ConfigCH1.ImpactMode)
            {
                setUIEnabledStatus(SetEnabled, cbInputSignal1, cbSensorOutput1, cbFilterRange1, cbFSR1, cbEventsRev1);
                setUIForeground(disabledOption, cbInputSignal1, cbSensorOutput1, cbFilterRange1, cbFSR1, cbEventsRev1);
                if (BackwardsCompatible)
                {
                    setUIEnabledStatus(SetEnabled, cbHPFilter1, cbLPFilter1);
                    setUIForeground(disabledOption, cbHPFilter1, cbLPFilter1);
                    setTextBlockForeground(disabledOption, bcText1);
                }
            }
            else if (Channel == (int)Channels.CH1 && ConfigCH1.ImpactMode)
            {
                setUIEnabledStatus(SetEnabled, cbInputSignal1, cbFilterRange1, cbFSR1);
                setUIEnabledStatus(SetEnabled, cbSensorOutput1);
                setUIForeground(disabledOption, cbSensorOutput1, cbFSR1);

            }
            else if (Channel == (int)Channels.CH2 && !ConfigCH2.ImpactMode)
            {
                setUIEnabledStatus(SetEnabled, cbInputSignal2, cbFSR2, cbFilterRange2, cbSensorOutput2, cbEventsRev2);
                setUIForeground(disabledOption, cbInputSignal2, cbFSR2, cbFilterRange2, cbSensorOutput2, cbEventsRev2);
                if (BackwardsCompatible)
                {
                    setUIEnabledStatus(SetEnabled, cbHPFilter2, cbLPFilter2);
                    setUIForeground(disabledOption, cbHPFilter2, cbLPFilter2);
                    setTextBlockForeground(disabledOption, bcText2);
                }
            }
            else if (Channel == (int)Channels.CH2 && ConfigCH2.ImpactMode)
            {
                setUIEnabledStatus(SetEnabled, cbInputSignal2, cbFilterRange2, cbFSR2);
                setUIEnabledStatus(SetEnabled, cbSensorOutput2);
                setUIForeground(disabledOption, cbSensorOutput2, cbFSR2);
            }
        }

        /// <summary>
        /// Lets the simulation progress animation pause without blocking the UI thread.
        /// </summary>
        private async Task PutTaskDelay(int msDelay)
        {
            await Task.Delay(msDelay);
        }

        /// <summary>
        /// Maps each "high-low" band-pass ID to the text FiltersMatch compares with the checksums
        /// on the unit's Filter objects. Values are compared as strings.
        /// </summary>
        private static Dictionary<string, string> FilterTapsDict()
        {
            return new Dictionary<string, string>()
            {
                // Filter Taps Dictionary of Checksums
                ["bpfFilterVal"] = "67113572",
                ["0-0"] = "0",
                ["1-1"] = "67109892",
                ["1-2"] = "67111492",
                ["1-3"] = "67109892",
                ["1-4"] = "-1",
                ["2-3"] = "67109892",
                ["3-5"] = "67110512",
                ["4-6"] = "33553872",
                ["5-7"] = "268463874",
                ["6-8"] = "2923930",
                ["7-9"] = "3420",
                ["8-10"] = "-75610",
                ["9-11"] = "-311330",
                ["10-12"] = "384600",
                ["11-13"] = "-340922",
                ["12-14"] = "251460",
                ["13-15"] = "-161972",
                ["14-16"] = "67486",
                ["15-17"] = "13086",

                // Impact Model Values
                ["1-18"] = "67113572",
                ["1-7"] = "33567868",
                ["16-3"] = "0",
                ["17-3"] = "0",
                ["17-19"] = "-405668",
                ["18-7"] = "68856",
                ["19-20"] = "181928",

                ["1-21"] = "33553190"
            };
        }

        /// <summary>
        /// Static, so it can be raised without a window instance. The send and enable paths check
        /// the flag once their worker has finished.
        /// </summary>
        public static void Set_Filters_Resend_Failed()
        {
            Filters_Resend_Failed = true;
        }

        #region CH2 Config Control Events

        private async void AccessKeyEnableBtn_Click(object sender, RoutedEventArgs e)
        {
            // Simulation mode: after the access key, channel 2 is split off locally without
            // sending anything. Channel 1's model becomes configuration "3", and channel 2's
            // settings are built from channel 1's old dictionary.
            if (SimulationMode)
            {
                var result = MessageBox.Show("Access Key Required\n" +
                                           "\nTo obtain Access Key, please contact Normevex for Assistance:" +
                                           "\n+1 555.555.0100" +
                                           "\n\nTo enter Access Key, do you want to continue?" +
                                           "\n\nFor Simulation Mode use:   password",
                    "Enable Channel 2",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                switch (result)
                {
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        try
                        {
                            var accessWindow = new AccessKey(serialPort);
                            accessWindow.ShowDialog();
                            SimulationAccess = accessWindow.SimulationAccessGranted;
                            if (SimulationAccess)
                            {
                                //SEPERATING CHANNEL 2 FROM CHANNEL 1
                                var tempConfig = MainWindow.ConfigDictCH1;
                                // Only the first character changes. Example: "1-2-102-…" becomes
                                // "3-2-102-…".
                                ModelCh1 = "3" + ModelCh1.Substring(1);
                                MainWindow.ConfigDictCH1 = ConfigUtils.ConfigDict(ModelCh1);

                                // tempConfig still holds channel 1's previous dictionary, so
                                // channel 2 gets channel 1's settings as six dash-joined fields.
                                ModelCh2 = tempConfig["inSignal"] + "-" + tempConfig["fsRange"] + "-" +
                                     tempConfig["bpHigh"] + "-" + tempConfig["bpLow"] + "-" +
                                     tempConfig["sensIn"] + "-" + tempConfig["pulseRev"];
                                MainWindow.ConfigDictCH2 = ConfigUtils.ConfigDict(ModelCh2);
                                
                                // ConfigDictCH1 was just rebuilt from ModelCh1, so channel 2's
                                // relay comes from the new channel 1 dictionary.
                                SignalConditionerCH2.RelayID = MainWindow.ConfigDictCH1["relayOut"];
                                Ch2SensorConfigMode = 2;

                                SignalConditionerCH1.ChannelID = 3;
                                Channel2Enabled = true;
                                ChannelConfig(ModelCh2, SignalConditionerCH2, "2");
                                // Channel 2's number is one above channel 1's, because both ID
                                // combos share chidItems.
                                cbchannel2ID.SelectedIndex = cbchannel1ID.SelectedIndex + 1;

                                SecondChannelEnabled();

                                SetSensorInput();
                                cbFilterRange1.SelectedIndex = FilterRangeIndex(FilteritemsCh1, SignalConditionerCH1);
                                PopulateChannel2();

                                ResetProgress();
                            }
                        }
                        catch (IOException exception)
                        {
                            MessageBox.Show("ERROR in Access Key Entered" + exception, "Access Key",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                        }

                        break;
                }
            }
            else
            {
                // A real unit needs an open port. The password comes from the dialog or from the
                // kept setting before the access key is asked for.
                if (serialPort.IsOpen)
                {
                    var accessPassword = "";
                    Chann2_sw = true;
                    if (!UserSettings.KeepPassword)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(()=> {
                            var authWindow = new PasswordWindow(serialPort);
                            authWindow.ShowDialog();
                            UserSettings.UserPassword = authWindow.ReceivedPassword;
                            UserSettings.KeepPassword = authWindow.KeepPassword;
                            UserSettings.SavedPassword = authWindow.SavedPassword;
                            accessPassword = authWindow.Password_AK;
                        }));
                    }
                    else
                    {
                        UserSettings.UserPassword = true;
                        UserPass = UserSettings.SavedPassword;
                        accessPassword = UserSettings.SavedPassword;
                    }

                    // A refused password lowers Chann2_sw and stops without showing the access-key
                    // prompt.
                    if (UserSettings.UserPassword)
                    {
                        var result = MessageBox.Show("Access Key Required\n" +
                                           "\nTo obtain Access Key, please contact Normevex for Assistance:" +
                                               "\n+1 555.555.0100" +
                                              "\n\nTo enter Access Key, do you want to continue?",
                            "Enable Channel 2", 
                            MessageBoxButton.YesNo, MessageBoxImage.Question,MessageBoxResult.No);

                        switch (result)
                        {
                            case MessageBoxResult.No:
                                break;
                            case MessageBoxResult.Yes:
                                try
                                {
                                    Chann2_sw = false;
                                    var accessWindow = new AccessKey(serialPort);
                                    accessWindow.ShowDialog();
                                    Access = accessWindow.AccessGranted;

                                    if (Access)
                                    {
                                        // Channel 2 is built from channel 1's stored settings and
                                        // gets the channel number after channel 1's. Index 0 for
                                        // channel 1 gives channel number "2".
                                        ConfigCH2.EnableDisableMode = "e";
                                        // default values for channel id and keyways
                                        SendingConfig = true;
                                        ImpactMode2Set = SignalConditionerCH1.FullScaleID.Contains("I");
                                        var ChannAccess = new UnitConfig("ch2", "str2", "ch2", "pwon", "b")
                                        {
                                            Keyways = SignalConditionerCH1.PulseID,
                                            CustomChannelID = $"{cbchannel1ID.SelectedIndex + 2}",
                                            EnableDisableMode = "e"
                                        };
                                        // Example: InputID "2", full scale "102A", HP "1", LP "3"
                                        // give ModelPartF "2" + "102" + "1" + "3" = "210213".
                                        var AccessFS = (ImpactMode2Set) ? "102A" : SignalConditionerCH1.FullScaleID;
                                        ImpactMode2Set = false;
                                        ChannAccess.ModelPartF = SignalConditionerCH1.InputID + AccessFS.Substring(0, 3)
                                                              + SignalConditionerCH1.HighPassID
                                                              + SignalConditionerCH1.LowPassID;

                                        var channelConfigured = ChannAccess.ChannelConfiguration(SignalConditionerCH1.InputID
                                            , AccessFS, SignalConditionerCH1.HighPassID
                                            + "-" + SignalConditionerCH1.LowPassID
                                            , SignalConditionerCH1.SensorOutputID);
                                        do
                                        {
                                        } while (!channelConfigured);

                                        //Filtertaps Decimation
                                        Signal_FilterRange filter1 = new Signal_FilterRange();
                                        // The decimation comes from the FilterRangeList entry
                                        // whose band-pass matches channel 1's HP and LP. Without a
                                        // match filter1 keeps its default values.
                                        if (!BackwardsCompatible)
                                        {
                                            foreach (var filter in FilterRangeList)
                                            {
                                                if (filter.BandPassID == SignalConditionerCH1.HighPassID + "-" + SignalConditionerCH1.LowPassID)
                                                {
                                                    filter1.ID = filter.ID;
                                                    filter1.BandPassID = filter.BandPassID;
                                                    filter1.Decimation = filter.Decimation;
                                                    break;
                                                }
                                            }
                                        }

                                        // enable progress bar and set bar to one tenth
                                        InProgress();
                                        ChannAccess.ChannelID = $"{cbchannel1ID.SelectedIndex + 2}";
                                      
                                        progressBarChConfig.Value = 10;
                                        
                                        if (!BackwardsCompatible)
                                        {
                                            // "0-0" and "1-4" fetch no taps from the database.
                                            // Channel 2 gets decimation "0" instead.
                                            if (filter1.BandPassID != "0-0" && filter1.BandPassID != "1-4")
                                            {
                                                DBConnection.GetFilterTaps(ChannAccess, filter1);
                                            }
                                            else
                                            {
                                                ChannAccess.Decimation = "0";
                                            }
                                        }

                                        // The unlock command is written only when a password
                                        // string was obtained from the dialog or the kept setting.
                                        if (accessPassword != "")
                                        {
                                            serialPort.Write("unlk " + accessPassword + "\r");
                                        }
                                        Thread.Sleep(150);
                                        // Channel 1 is switched to configuration "3" with a modl
                                        // command before channel 2 is set up. Legacy firmware
                                        // builds it from the unit fields; newer firmware takes the
                                        // dictionary values.
                                        SignalConditionerCH1.ChannelID = 3;
                                        if (VersionManager.LegacyFirmware)
                                        {
                                            UnitCommands.ModlCommand(serialPort, ConfigCH1.DeviceChannelID, SignalConditionerCH1.ChannelID.ToString()
                                            + SignalConditionerCH1.InputID.ToString()
                                            + SignalConditionerCH1.FullScaleID.Substring(0, 3)
                                            + SignalConditionerCH1.HighPassID
                                            + SignalConditionerCH1.LowPassID,
                                            SignalConditionerCH1.SensorOutputID.Substring(0, 3),
                                            SignalConditionerCH1.PulseID);
                                        }
                                        else if (!VersionManager.LegacyFirmware)
                                        {
                                            UnitCommands.ModlCommand(serialPort,
                                            ConfigCH1.DeviceChannelID,
                                            "3",
                                            MainWindow.ConfigDictCH1["inSignal"],
                                            MainWindow.ConfigDictCH1["fsRange"],
                                            MainWindow.ConfigDictCH1["bpHigh"],
                                            MainWindow.ConfigDictCH1["bpLow"],
                                            MainWindow.ConfigDictCH1["sensIn"],
                                            MainWindow.ConfigDictCH1["pulseRev"]);
                                        }
                                        // Created on the UI thread, so reports from the worker
                                        // update the progress bar on that thread.
                                        var progress = new Progress<int>(i => progressBarChConfig.Value = i);
                                        await Task.Run(() => AccessConfiguration(progress, ChannAccess));
                                        try
                                        {
                                            // Runs after the worker returns. A filter-resend
                                            // failure closes the window. Otherwise the controls
                                            // are restored and channel 2's combos are filled from
                                            // the unit's new settings.
                                            if (Filters_Resend_Failed)
                                            {
                                                Filters_Resend_Failed = false;
                                                Exception_Thrown = true;
                                                SendingConfig = false;
                                                Close();
                                            }
                                            else
                                            {
                                                ResetProgress();
                                                SecondChannelEnabled();
                                                cbFilterRange1.SelectedIndex = FilterRangeIndex(FilteritemsCh1, SignalConditionerCH1);
                                                PopulateChannel2();
                                                cbchannel2ID.SelectedIndex = cbchannel1ID.SelectedIndex + 1;
                                                ImpactTextCh2.Visibility = Visibility.Hidden;
                                                // The label text is prepared with channel 1's number
                                                // plus one, while the label stays hidden.
                                                ImpactTextCh2.Text =
                                                    "Channel " + (int.Parse(cbchannel1ID.SelectedValue.ToString()) + 1) +
                                                    " - Impact Enabled";
                                                SendingConfig = false;
                                            }
                                        }
                                        catch (Exception exception)
                                        {
                                            MessageBox.Show($"ERROR: Device communitcation error. {exception}", "Access Key",
                                                MessageBoxButton.OK, MessageBoxImage.Hand);
                                        }
                                    }
                                }
                                catch (IOException exception)
                                {
                                    MessageBox.Show("ERROR in Access Key Entered" + exception, "Access Key",
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                                break;
                        }
                    }
                    else
                    {
                        Chann2_sw = false;
                    }
                }
                else
                {
                    MessageBox.Show("Connect a unit to continue", "Enable Channel 2",
                     MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Enables channel 2 on the unit from a worker thread, reporting progress at each step.
        /// Each failed command returns at once without a message. The order is: config mode, sensor
        /// mode, channel 2 relays, channel commands, "chen c ch2 e", filter taps, leaving config
        /// mode, then "fact". Finally channel 2's IDs are reloaded.
        /// </summary>
        private void AccessConfiguration(IProgress<int> progressbarProgress, UnitConfig AccessModel)
        {
            // Channel 2 is enabled in dual mode, and the smod command below sends that value.
            Ch2SensorConfigMode = (int)Ch2SensorModes.Dual;
            // Newer firmware must be put into config mode first. The loop spins until MainWindow
            // reports it.
            if (!BackwardsCompatible)
            {
                if (!UnitCommands.ConfigurationStatusCommand(serialPort, "c"))
                    return;
                serialPort.Write("\r");
                progressbarProgress.Report(15);
                do
                {
                }
                while (!MainWindow.Get_Config_Mode());
            }
            if (!UnitCommands.SmodCommand(serialPort, Ch2SensorConfigMode))
                return;
            progressbarProgress.Report(25);
            if (SignalConditionerCH2.HasRelays())
            {
                Relays relays2 = SignalConditionerCH2.Relay;
                if (MainWindow.Get_NotOkStatus())
                {
                    relays2.AlertSensorNotOk = MainWindow.Get_AlertNotOk();
                    relays2.DangerSensorNotOk = MainWindow.Get_DangerNotOk();
                }
                // When channel 1 has a position probe, channel 2's relays get fixed threshold
                // levels before they are sent.
                if (SignalConditionerCH1.HasPositionProbe())
                {
                    relays2.DangerThresholdLevel = "75";
                    relays2.AlertThresholdLevel = "60";
                    relays2.AlertUnderThresholdLevel = "40";
                    relays2.DangerUnderThresholdLevel = "25";
                }
                if (!UnitCommands.InitiateRelayCommands(serialPort, relays2, $"{SignalConditionerCH1.FailSafe}", MainWindow.Get_NotOkStatus()))
                    return;
            }
            progressbarProgress.Report(35);
            if (UnitCommands.InitiateCommands(serialPort, AccessModel, ImpactMode2Set))
            {
                progressbarProgress.Report(50);
                Thread.Sleep(100);
                // The enable command goes out only after the channel commands succeed.
                serialPort.Write("chen c ch2 e\r");
                Thread.Sleep(100);
                progressbarProgress.Report(65);
                try
                {
                    if (!BackwardsCompatible)
                    {
                        if (!UnitCommands.InitiateFilterCommands(serialPort, AccessModel, true))
                            return;
                        progressbarProgress.Report(80);
                        // Leaving config mode is retried until the unit leaves before a 2-second
                        // timeout. An MCU reset error retries without using up an attempt.
                        // Example: five timeouts in a row bring count from 5 to 0 and end the
                        // method with no message.
                        var reset = false;
                        var count = 5;
                        do
                        {
                            MainWindow.Set_MCU_reset_Error();
                            if (!UnitCommands.ConfigurationStatusCommand(serialPort, "f"))
                                return;
                            Thread.Sleep(100);
                            serialPort.Write("\r");
                            SetTimer(2000);
                            do
                            {}
                            while (MainWindow.Get_Config_Mode() && waitFlag);
                            aTimer.Stop();
                            aTimer.Dispose();
                            if (MainWindow.Get_MCU_reset__Error())
                            {
                                reset = true;
                            }
                            else
                            {
                                if (MainWindow.Get_Config_Mode() && waitFlag == false)
                                {
                                    reset = true; count--;
                                    if (count == 0)
                                        return;
                                }
                                else
                                    reset = false;
                            }

                        } while (reset);
                    }
                    Thread.Sleep(100);
                    progressbarProgress.Report(90);
                    serialPort.Write("fact\r");
                    Thread.Sleep(100);
                    if (VersionManager.LegacyFirmware && !SimulationMode)
                    {
                        // Legacy channel 2 strings are channel 1's characters 2 to 17 plus the
                        // relay ID. This drops the channel-ID prefix and hazardous field, matching
                        // the shifted layout ChannelConfig expects.
                        ModelCh2 = ModelCh1.Substring(2,16) + "-" + SignalConditionerCH2.RelayID;
                    }
                    ChannelConfig(ModelCh2, SignalConditionerCH2, "2");
                    Thread.Sleep(100);
                    progressbarProgress.Report(100);
                    setUIVisibility(Visibility.Hidden, currentCommandText, filterProgressText);
                    // ConfigSet is set inside the dispatcher after the message. From then on
                    // OnClosing lets the window close.
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(this, $"Channel {AccessModel.CustomChannelID} Enabled.\n",
                            $"Enable Channel {AccessModel.CustomChannelID}", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        ConfigSet = true;
                    });
                }
                catch
                {
                    MessageBox.Show("Channel 2 configuration error.", "Enable Channel 2", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBox.Show("Channel 2 configuration error.\nPlease enter Access Key again.", "Enable Channel 2",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        #endregion CH2 Config Control Events


        #region Ch1 Send Configuration Control Event Methods

        /// <summary>
        /// Sends the whole configuration from a worker thread. The steps run in this order:
        /// password, config mode, sensor mode, channel 1 then channel 2 commands and relays, filter
        /// taps, leaving config mode, then "fact". Progress moves from 0 to 100. Any failed command
        /// returns without closing anything; configDone then stays false, and SendConfig_Click
        /// restores the controls.
        /// </summary>
        private void RetrieveConfiguration(IProgress<int> progressbarProgress)
        {
            PasswordHandler();
            Thread.Sleep(200);
            try
            {
                if (UserSettings.UserPassword)
                {
                    SendingConfig = true;
                    progressbarProgress.Report(0);
                    // The password grant is used once. The next send asks again unless the
                    // password is kept.
                    UserSettings.UserPassword = false;

                    if (!BackwardsCompatible)
                    {
                        if (!UnitCommands.ConfigurationStatusCommand(serialPort, "c"))
                            return;
                        serialPort.Write("\r");
                        progressbarProgress.Report(10);
                        do
                        {
                        }
                        while (!MainWindow.Get_Config_Mode());
                    }

                    if (!UnitCommands.SmodCommand(serialPort, Ch2SensorConfigMode))
                        return;
                    progressbarProgress.Report(20);

                    // Configuration Channel 1
                    bool channelConfigured;
                    // Backwards-compatible firmware gets the low-pass index where newer firmware
                    // gets the band-pass ID.
                    if (BackwardsCompatible)
                    {
                        channelConfigured = ConfigCH1.ChannelConfiguration(SelectedInputValueCH1, SelectedFSRCH1,
                            SelectedLPF.ToString(), SelectedSensorCH1);
                    }
                    else
                    {
                        if (ConfigCH1.ImpactMode)
                        {
                            ConfigCH1.EnableDisableMode = "e";
                            ConfigCH1.Keyways = "00";
                            ConfigCH1.RPM = MainWindow.Get_iRPM("ch1");
                            ConfigCH1.ThresholdValue = MainWindow.Get_iThreshold("ch1");
                            ConfigCH1.Delta = MainWindow.Get_iDelta("ch1");
                            ConfigCH1.BlankTime = MainWindow.Get_iBlankTime("ch1");
                            ConfigCH1.MaxEvents = MainWindow.Get_iMaxEvents("ch1");
                            // The channel ID combo is read through the dispatcher because this
                            // runs on the worker thread.
                            Dispatcher.Invoke(() =>
                            {
                                ConfigCH1.ChannelID = $"{cbchannel1ID.SelectedValue}";
                            });
                        }
                        channelConfigured = ConfigCH1.ChannelConfiguration(SelectedInputValueCH1, SelectedFSRCH1,
                            SelectedFilterCH1, SelectedSensorCH1);
                    }
                    do
                    {
                    }
                    while (!channelConfigured);

                    // Channel 1's relays are sent only when channel 2 reports relays, and only if
                    // the input type changed or the input is proximity. A position probe first
                    // sets fixed threshold levels.
                    Relays relays = SignalConditionerCH1.Relay;
                    if (SignalConditionerCH2.HasRelays() && ConfigCH1.HasPositionProbe())
                    {
                        relays.DangerThresholdLevel = "75";
                        relays.AlertThresholdLevel = "60";
                        relays.AlertUnderThresholdLevel = "40";
                        relays.DangerUnderThresholdLevel = "25";
                    }

                    if (SignalConditionerCH2.HasRelays())
                    {
                        if (SignalConditionerCH1.InputID != ConfigCH1.InputSignalType || ConfigCH1.ProximityInput())
                        {
                            if (!UnitCommands.InitiateRelayCommands(serialPort, relays, "0", false))
                                return;
                        }
                    }
                    Thread.Sleep(200);
                    var cmdProgress = false;
                    // The impact flag tells InitiateCommands which command set to use.
                    if (ConfigCH1.ImpactMode)
                        cmdProgress = UnitCommands.InitiateCommands(serialPort, ConfigCH1, true);
                    else if (!ConfigCH1.ImpactMode)
                        cmdProgress = UnitCommands.InitiateCommands(serialPort, ConfigCH1, false);
                    
                    progressbarProgress.Report(50);

                    if (cmdProgress)
                    {
                        // Channel 2 Configuration
                        if (SignalConditionerCH1.CH2Compatible() && ConfigCH2.IsEnabled())
                        {
                            // In either sensor mode an impact channel 2 is sent with the impact
                            // parameters held by MainWindow, as channel 1 is.
                            if (!BackwardsCompatible && ConfigCH2.ImpactMode)
                            {
                                ConfigCH2.EnableDisableMode = "e";
                                ConfigCH2.Keyways = "00";
                                ConfigCH2.RPM = MainWindow.Get_iRPM("ch2");
                                ConfigCH2.ThresholdValue = MainWindow.Get_iThreshold("ch2");
                                ConfigCH2.Delta = MainWindow.Get_iDelta("ch2");
                                ConfigCH2.BlankTime = MainWindow.Get_iBlankTime("ch2");
                                ConfigCH2.MaxEvents = MainWindow.Get_iMaxEvents("ch2");
                            }
                            // Single-sensor mode feeds channel 2 from channel 1's input with its
                            // own sensor power off. Dual mode uses channel 2's own powered input.
                            if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
                            {
                                ConfigCH2.InputChannel = "ch1";
                                ConfigCH2.PowerMode = "off";
                                bool channel2Configured;
                                if (BackwardsCompatible)
                                {
                                    channel2Configured = ConfigCH2.ChannelConfiguration(SelectedInputValueCH2, SelectedFSRCH2
                                        , SelectedLPF2.ToString(), SelectedSensorCH2);
                                }
                                else
                                {
                                    channel2Configured = ConfigCH2.ChannelConfiguration(SelectedInputValueCH2, SelectedFSRCH2
                                        , SelectedFilterCH2, SelectedSensorCH2);
                                }
                                do
                                {
                                }
                                while (!channel2Configured);
                            }
                            if (Ch2SensorConfigMode == (int)Ch2SensorModes.Dual)
                            {
                                ConfigCH2.InputChannel = "ch2";
                                ConfigCH2.PowerMode = "pwon";
                                bool channel2Configured;
                                if (BackwardsCompatible)
                                {
                                    channel2Configured = ConfigCH2.ChannelConfiguration(SelectedInputValueCH2, SelectedFSRCH2
                                        , SelectedLPF2.ToString(), SelectedSensorCH2);
                                }
                                else
                                {
                                    channel2Configured = ConfigCH2.ChannelConfiguration(SelectedInputValueCH2, SelectedFSRCH2
                                    , SelectedFilterCH2, SelectedSensorCH2);
                                }

                                do
                                {
                                }
                                while (!channel2Configured);
                            }
                            // Channel 2's relays follow the same rules as channel 1's. A failure
                            // in channel 2's commands stops the send before any filter step.
                            var relays2 = SignalConditionerCH2.Relay;
                            if (SignalConditionerCH2.HasRelays() && ConfigCH2.HasPositionProbe())
                            {
                                relays2.DangerThresholdLevel = "75";
                                relays2.AlertThresholdLevel = "60";
                                relays2.AlertUnderThresholdLevel = "40";
                                relays2.DangerUnderThresholdLevel = "25";
                            }

                            if (SignalConditionerCH2.HasRelays())
                            {
                                if (SignalConditionerCH2.InputID != ConfigCH2.InputSignalType || ConfigCH2.ProximityInput())
                                {
                                    if (!UnitCommands.InitiateRelayCommands(serialPort, relays2, "0", false))
                                        return;
                                }
                            }
                            Thread.Sleep(200);
                            var cmdProgress2 = false;
                            if (ConfigCH2.ImpactMode)
                                cmdProgress2 = UnitCommands.InitiateCommands(serialPort, ConfigCH2, true);
                            else if (!ConfigCH2.ImpactMode)
                                cmdProgress2 = UnitCommands.InitiateCommands(serialPort, ConfigCH2, false);
                            if (!cmdProgress2)
                                return;
                        }
                        Thread.Sleep(100);
                        progressbarProgress.Report(60);

                        // Filter taps exist only on firmware that is not backwards-compatible.
                        if (!BackwardsCompatible)
                        {
                            // Channel 1
                            bool filterCommands1;
                            // On non-legacy, impact-compatible firmware, taps are not resent when
                            // FiltersMatch finds the unit already holds the chosen filter.
                            if (!VersionManager.LegacyFirmware && VersionManager.ImpactCompatible)
                            {
                                if (FiltersMatch(MainWindow.ConfigDictCH1, selectedInputsDictCH1, "ch1"))
                                {
                                    filterCommands1 = true;
                                }
                                else
                                {
                                    filterCommands1 = UnitCommands.InitiateFilterCommands(serialPort, ConfigCH1, true);
                                }
                            }
                            else
                            {
                                filterCommands1 = UnitCommands.InitiateFilterCommands(serialPort, ConfigCH1, true);
                            }
                            
                            if (!filterCommands1)
                                return;
                            Thread.Sleep(200);
                            progressbarProgress.Report(75);

                            // Channel 2
                            if (SignalConditionerCH1.CH2Compatible() && ConfigCH2.IsEnabled())
                            {
                                // Channel 2's taps follow the same rule when channel 2 is enabled.
                                bool filterCommands2;
                                if (!VersionManager.LegacyFirmware && VersionManager.ImpactCompatible)
                                {
                                    if (FiltersMatch(MainWindow.ConfigDictCH2, selectedInputsDictCH2, "ch2"))
                                    {
                                        filterCommands2 = true;
                                    }
                                    else
                                    {
                                        filterCommands2 = UnitCommands.InitiateFilterCommands(serialPort, ConfigCH2, true);
                                    }
                                }
                                else
                                {
                                    filterCommands2 = UnitCommands.InitiateFilterCommands(serialPort, ConfigCH2, true);
                                }

                                if (!filterCommands2)
                                    return;
                            }
                            else
                            {
                                // With channel 2 off, both of channel 2's FIR slots are cleared
                                // with zero firc commands. Each waits up to 2 seconds for
                                // MainWindow's FIR-programmed status. The second is sent only if
                                // the first did not time out. An MCU reset waits for the unit to
                                // be ready and locked, then retries without using up an attempt.
                                // Five timeouts end with a message.
                                var resend = false;
                                var fircCount = 5;
                                do
                                {
                                    UnitCommands.FircCommand(serialPort, 0, "fib1", "0", "0");
                                    serialPort.Write("\r");
                                    SetTimer(2000);
                                    do
                                    {
                                    } while (!MainWindow.Get_FIR_Programmed_Status() && waitFlag);
                                    aTimer.Stop();
                                    aTimer.Dispose();
                                    MainWindow.Set_FIR_Programmed_Status();
                                    if (waitFlag)
                                    {
                                        UnitCommands.FircCommand(serialPort, 0, "fib2", "0", "0");
                                        serialPort.Write("\r");
                                        SetTimer(2000);
                                        do
                                        {
                                        }
                                        while (!MainWindow.Get_FIR_Programmed_Status() && waitFlag);
                                        aTimer.Stop();
                                        aTimer.Dispose();
                                        MainWindow.Set_FIR_Programmed_Status();
                                    }
                                    if (MainWindow.Get_MCU_reset__Error())
                                    {
                                        resend = true;
                                        do
                                        {
                                        }
                                        while (!MainWindow.Get_Conditioner_Ready_Flag());
                                        do
                                        {
                                        }
                                        while (!MainWindow.GetLockStatus());
                                        MainWindow.Set_Conditioner_Ready_Flag();
                                    }
                                    else
                                    {
                                        if (!MainWindow.Get_FIR_Programmed_Status() && waitFlag == false)
                                        {
                                            resend = true; fircCount--;
                                            if (fircCount == 0)
                                            {
                                                MessageBox.Show("ERROR unresponsive unit.\r" +
                                                        "\r" +
                                                        "\rPOWER CYCLE the device, then 'Connect'." +
                                                        "\r" +
                                                        "\r",
                                                            "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                                                return;
                                            }
                                        }
                                        else
                                            resend = false;
                                    }
                                } while (resend);
                            }

                            // Configuration Status Mode
                            progressbarProgress.Report(85);
                            bool mcuReset2;
                            // Leaving config mode is retried as in AccessConfiguration, with a
                            // 3-second timeout. A reset waits for the ready flag. The fifth
                            // timeout ends with a message.
                            var configModeCount = 5;
                            do
                            {
                                MainWindow.Set_MCU_reset_Error();
                                if (!UnitCommands.ConfigurationStatusCommand(serialPort, "f"))
                                    return;
                                Thread.Sleep(100);
                                serialPort.Write("\r");
                                SetTimer(3000);
                                do
                                {
                                } while (MainWindow.Get_Config_Mode() && waitFlag);
                                aTimer.Stop();
                                aTimer.Dispose();

                                if (MainWindow.Get_MCU_reset__Error())
                                {
                                    mcuReset2 = true;
                                    do
                                    {
                                    }
                                    while (!MainWindow.Get_Conditioner_Ready_Flag());
                                    MainWindow.Set_Conditioner_Ready_Flag();
                                }
                                else
                                {
                                    if (MainWindow.Get_Config_Mode() && waitFlag == false)
                                    {
                                        mcuReset2 = true; configModeCount--;
                                        if (configModeCount == 0)
                                        {
                                            MessageBox.Show("ERROR unresponsive unit.\r" +
                                                        "\r" +
                                                        "\rPOWER CYCLE the device, then 'Connect'." +
                                                        "\r" +
                                                        "\r",
                                                            "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                                            return;
                                        }
                                    }
                                    else
                                        mcuReset2 = false;
                                }

                            } while (mcuReset2);
                        }
                        Thread.Sleep(100);
                        progressbarProgress.Report(90);
                        // A false waitFlag means the last timer above ran out; then "fact" is
                        // not sent and the user is asked to resend. Backwards-compatible mode
                        // skips those waits and sends it.
                        if (waitFlag || BackwardsCompatible)
                        {
                            serialPort.Write("fact\r");
                            Thread.Sleep(300);
                            serialPort.Write("\r");
                            Thread.Sleep(600);
                            progressbarProgress.Report(100);
                            setUIVisibility(Visibility.Hidden, currentCommandText, filterProgressText);

                            // configDone becomes true only after the user confirms the success
                            // message, and SendConfig_Click then closes the window.
                            Dispatcher.Invoke(() =>
                            {
                                if (MessageBox.Show(this, "Configuration has been set.", "Success!", MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                                {
                                    configDone = true;
                                }
                            });
                        }
                        else
                        {
                            // Shown straight from the worker thread; configDone stays false, so
                            // the window stays open for another try.
                            MessageBox.Show("ERROR configuration error occurred. \r" +
                                                        "\r" +
                                                        "Please resend the configuration." +
                                                        "\r" +
                                                        "\rIf issue persist, please contact Normevex Support.",
                                                        "Configuration Session",
                                                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                MessageBox.Show($"ERROR in sending configuration{e}", "Send Configuration",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                Exception_Thrown = true;
                SendingConfig = false;
            }
        }

        /// <summary>
        /// Simulation mode rebuilds the model strings and dictionaries from the combos, animates
        /// the progress bar and closes without touching the port. With a real unit, the selections
        /// are captured and checked on the UI thread, then RetrieveConfiguration runs on a worker.
        /// What follows depends on configDone and Filters_Resend_Failed.
        /// </summary>
        private async void SendConfig_Click(object sender, RoutedEventArgs e)
        {
            if (SimulationMode)
            {
                try
                {
                    InProgress();
                    channel1FIR = (Filtervalues)cbFilterRange1.SelectedItem;
                    // Events stay "0" unless input "3" uses a speed range above 78.
                    var events1 = "0";
                    var events2 = "0";
                    if (cbInputSignal1.SelectedValue.ToString() == "3" && int.Parse(cbFSR1.SelectedValue.ToString().Substring(0, 3)) > 78)
                        events1 = cbEventsRev1.SelectedValue.ToString();

                    if (BackwardsCompatible)
                    {
                        ModelCh1 = $"{SignalConditionerCH1.ChannelID}-{cbInputSignal1.SelectedValue}-" +
                               $"{cbFSR1.SelectedValue.ToString().Substring(0, 3)}-" +
                               $"{cbHPFilter1.SelectedValue}-{cbLPFilter1.SelectedValue}-" +
                               $"{cbSensorOutput1.SelectedValue.ToString().Substring(0, 3)}-" +
                               $"{events1}-" +
                               $"{SignalConditionerCH1.HazardousID}";
                        if (SignalConditionerCH1.CH2Compatible())
                        {
                            if (cbInputSignal2.SelectedValue.ToString() == "3" && int.Parse(cbFSR2.SelectedValue.ToString().Substring(0, 3)) > 78)
                            {
                                events2 = cbEventsRev2.SelectedValue.ToString();
                                // Single-digit events get a leading zero. Example: "7" becomes
                                // "07".
                                if (events2.Length < 2)
                                {
                                    for (var i = 0; i < (2 - events2.Length); i++)
                                        events2 = "0" + events2;
                                }
                            }

                            ModelCh2 = $"{cbInputSignal2.SelectedValue}-" +
                                   $"{cbFSR2.SelectedValue.ToString().Substring(0, 3)}-" +
                                   $"{cbHPFilter2.SelectedValue}-" +
                                   $"{cbLPFilter2.SelectedValue}-" +
                                   $"{cbSensorOutput2.SelectedValue.ToString().Substring(0, 3)}" +
                                   $"-{events2}-" +
                                   $"{SignalConditionerCH2.RelayID}";
                        }
                    }
                    else
                    {
                        // BandPassID already contains a dash, so it fills two fields. Example:
                        // channel 1, input "2", "102A", band-pass "1-3", sensor "123A", events
                        // "0", hazardous "0", relay "0" give "1-2-102-1-3-123-0-0-0".
                        ModelCh1 = $"{SignalConditionerCH1.ChannelID}-{cbInputSignal1.SelectedValue}-" +
                                   $"{cbFSR1.SelectedValue.ToString().Substring(0, 3)}-" +
                                   $"{channel1FIR.BandPassID}-" +
                                   $"{cbSensorOutput1.SelectedValue.ToString().Substring(0, 3)}-" +
                                   $"{events1}-" +
                                   $"{SignalConditionerCH1.HazardousID}-" +
                                   $"{MainWindow.ConfigDictCH1["relayOut"]}";
                        // The dictionaries are rebuilt from the new strings, and MainWindow holds
                        // the result.
                        MainWindow.ConfigDictCH1 = ConfigUtils.ConfigDict(ModelCh1);
                        if (SignalConditionerCH1.CH2Compatible())
                        {
                            if (cbInputSignal2.SelectedValue.ToString() == "3" &&
                                int.Parse(cbFSR2.SelectedValue.ToString().Substring(0, 3)) > 78)
                            {
                                events2 = cbEventsRev2.SelectedValue.ToString();
                            }

                            channel2FIR = (Filtervalues)cbFilterRange2.SelectedItem;
                            ModelCh2 = $"{cbInputSignal2.SelectedValue}-" +
                                       $"{cbFSR2.SelectedValue.ToString().Substring(0, 3)}-" +
                                       $"{channel2FIR.BandPassID}-" +
                                       $"{cbSensorOutput2.SelectedValue.ToString().Substring(0, 3)}" +
                                       $"-{events2}";
                            MainWindow.ConfigDictCH2 = ConfigUtils.ConfigDict(ModelCh2);
                        }
                    }

                    // Eleven steps of 20 ms move the bar from 0 to 100.
                    for (var i = 0; i < 11; i++)
                    {
                        progressBarChConfig.Value = i * 10;
                        await PutTaskDelay(20);
                    }

                    ConfigSet = true;
                    MessageBox.Show("Configuration would be sent to a connected unit",
                        "Send Configuration - Simulation Mode",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Close();
                }
                catch (IOException exception)
                {
                    MessageBox.Show($"ERROR in sending configuration{exception}",
                        "Send Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else //not Simulation Mode
            {
                
                // A closed port only shows a message; nothing is sent.
                if (!serialPort.IsOpen)
                {
                    MessageBox.Show("Configuration settings would be sent to a connected unit",
                        "Send Configuration",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    try
                    {
                        // Band-pass combos are checked only on firmware that uses them; backwards-
                        // compatible firmware uses the high/low-pass combos. Then: (channel 2
                        // enabled, no channel 2 filter and a non-empty InputSource) or (channel 1
                        // enabled and no channel 1 filter).
                        if (!BackwardsCompatible && (ConfigCH2.IsEnabled() && (cbFilterRange2.SelectedIndex == -1 && ConfigCH2.InputSource != string.Empty) || ConfigCH1.IsEnabled() && cbFilterRange1.SelectedIndex == -1))
                        {
                            // The filter check runs before any control is disabled, so returning
                            // here leaves the window usable.
                            MessageBox.Show("Filter cannot be empty", "Filter Error");
                            return;
                        }

                        //Old Interface
                        setUIVisibility(Visibility.Hidden, ImpactTextCh1, ImpactTextCh2);
                        // The progress area is shown and reset before InProgress disables the
                        // controls.
                        ProgressGridChConfig.Visibility = Visibility.Visible;
                        progressBarChConfig.Value = 0;

                        InProgress();

                        // Updating Channel 1 configuration
                        if (ConfigCH1.IsEnabled())
                        {

                            if (BackwardsCompatible)
                            {
                                // In backwards-compatible mode only the low-pass value is carried
                                // forward.
                                SelectedLPF = int.Parse(cbLPFilter1.SelectedValue.ToString());
                            }
                            else
                            {
                                //Filter Taps
                                channel1FIR = (Filtervalues)cbFilterRange1.SelectedItem;
                                // Taps for the chosen band-pass are loaded into ConfigCH1 before
                                // the worker starts. "0-0" and "1-4" skip the database.
                                var selectedFilter1 = new Signal_FilterRange
                                {
                                    ID = channel1FIR.ID,
                                    BandPassID = channel1FIR.BandPassID,
                                    Decimation = channel1FIR.DecimationValue
                                };
                                SelectedFilterCH1 = channel1FIR.BandPassID;
                                //Call Filter Taps
                                if (selectedFilter1.BandPassID != "0-0" && selectedFilter1.BandPassID != "1-4")
                                {
                                    DBConnection.GetFilterTaps(ConfigCH1, selectedFilter1);
                                }
                            }

                            // Captured here so the worker never reads the combos.
                            SelectedInputValueCH1 = cbInputSignal1.SelectedValue.ToString();
                            SelectedFSRCH1 = cbFSR1.SelectedValue.ToString();
                            SelectedSensorCH1 = cbSensorOutput1.SelectedValue.ToString();
                            SelectedPulsesCH1 = "00";

                            // Keyways are "00" unless input "3" uses a speed range. In that case
                            // the events value is padded to two digits: "5" becomes "05".
                            if (ProximityInputSelected() && SpeedFSRSelected())
                            {
                                SelectedPulsesCH1 = cbEventsRev1.SelectedValue.ToString();
                                if (SelectedPulsesCH1.Length < 2)
                                {
                                    for (var i = 0; i < (2 - SelectedPulsesCH1.Length); i++)
                                        SelectedPulsesCH1 = "0" + SelectedPulsesCH1;
                                }
                            }
                            ConfigCH1.Keyways = SelectedPulsesCH1;
                            ConfigCH1.CustomChannelID = cbchannel1ID.SelectedValue.ToString();


                            if (BackwardsCompatible)
                            {
                                ConfigCH1.ModelPartF = $"{SignalConditionerCH1.ChannelID}" +
                                                  $"{cbInputSignal1.SelectedValue}" +
                                                  $"{cbFSR1.SelectedValue.ToString().Substring(0, 3)}" +
                                                  $"{cbHPFilter1.SelectedValue}" +
                                                  $"{cbLPFilter1.SelectedValue}";

                            }
                            else if (VersionManager.LegacyFirmware)
                            {
                                // Legacy firmware takes characters 0 and 2 of the band-pass ID.
                                // Example: "1-3" gives "1" and "3".
                                ConfigCH1.ModelPartF = $"{SignalConditionerCH1.ChannelID}" +
                                                  $"{cbInputSignal1.SelectedValue}" +
                                                  $"{cbFSR1.SelectedValue.ToString().Substring(0, 3)}" +
                                                  $"{channel1FIR.BandPassID.Substring(0, 1)}" +
                                                  $"{channel1FIR.BandPassID.Substring(2, 1)}";

                            }
                            else if (!VersionManager.LegacyFirmware)
                            {

                                // Newer firmware gets a dictionary snapshot. Splitting on the dash
                                // works for any digit count: "10-12" gives "10" and "12".
                                selectedInputsDictCH1["chConfig"] = MainWindow.ConfigDictCH1["chConfig"];
                                selectedInputsDictCH1["inSignal"] = SelectedInputValueCH1;
                                selectedInputsDictCH1["fsRange"] = SelectedFSRCH1.Substring(0, 3);
                                selectedInputsDictCH1["bpHigh"] = channel1FIR.BandPassID.Split('-')[0];
                                selectedInputsDictCH1["bpLow"] = channel1FIR.BandPassID.Split('-')[1];
                                selectedInputsDictCH1["sensIn"] = SelectedSensorCH1.Substring(0, 3);
                                selectedInputsDictCH1["pulseRev"] = SelectedPulsesCH1;
                            }

                        }

                        // Updating Linked Channel 2 configuration
                        if (SignalConditionerCH1.CH2Compatible() && ConfigCH2.IsEnabled())
                        {
                            if (BackwardsCompatible)
                            {
                                SelectedLPF2 = int.Parse(cbLPFilter2.SelectedValue.ToString());
                            }
                            else
                            {
                                //Filter Taps
                                channel2FIR = (Filtervalues)cbFilterRange2.SelectedItem;
                                var selectedFilter1 = new Signal_FilterRange
                                {
                                    ID = channel2FIR.ID,
                                    BandPassID = channel2FIR.BandPassID,
                                    Decimation = channel2FIR.DecimationValue
                                };
                                SelectedFilterCH2 = channel2FIR.BandPassID;
                                if (selectedFilter1.BandPassID != "0-0" && selectedFilter1.BandPassID != "1-4")
                                {
                                    DBConnection.GetFilterTaps(ConfigCH2, selectedFilter1);
                                }
                            }

                            SelectedInputValueCH2 = cbInputSignal2.SelectedValue.ToString();
                            SelectedFSRCH2 = cbFSR2.SelectedValue.ToString();
                            SelectedSensorCH2 = cbSensorOutput2.SelectedValue.ToString();
                            SelectedPulsesCH2 = "00";
                            // Channel 2's keyways follow the same speed-range and padding rule as
                            // channel 1.
                            if (SelectedInputValueCH2 == "3" && int.Parse(SelectedFSRCH2.Substring(0, 3)) > 78)
                            {
                                SelectedPulsesCH2 = cbEventsRev2.SelectedValue.ToString();
                                if (SelectedPulsesCH2.Length < 2)
                                {
                                    for (var i = 0; i < (2 - SelectedPulsesCH2.Length); i++)
                                        SelectedPulsesCH2 = "0" + SelectedPulsesCH2;
                                }
                            }
                            ConfigCH2.Keyways = SelectedPulsesCH2;
                            ConfigCH2.CustomChannelID = cbchannel2ID.SelectedValue.ToString();

                            if (BackwardsCompatible)
                            {
                                ConfigCH2.ModelPartF = $"{cbInputSignal2.SelectedValue}{cbFSR2.SelectedValue.ToString().Substring(0, 3)}" +
                                                  $"{cbHPFilter2.SelectedValue}{cbLPFilter2.SelectedValue}";
                            }
                            else if (VersionManager.LegacyFirmware)
                            {
                                ConfigCH2.ModelPartF = $"{cbInputSignal2.SelectedValue}" +
                                                  $"{cbFSR2.SelectedValue.ToString().Substring(0, 3)}" +
                                                  $"{channel2FIR.BandPassID.Substring(0, 1)}{channel2FIR.BandPassID.Substring(2, 1)}";
                            }
                            else if (!VersionManager.LegacyFirmware)
                            {
                                selectedInputsDictCH2["inSignal"] = SelectedInputValueCH2;
                                selectedInputsDictCH2["fsRange"] = SelectedFSRCH2.Substring(0, 3);
                                selectedInputsDictCH2["bpHigh"] = channel2FIR.BandPassID.Split('-')[0];
                                selectedInputsDictCH2["bpLow"] = channel2FIR.BandPassID.Split('-')[1];
                                selectedInputsDictCH2["sensIn"] = SelectedSensorCH2.Substring(0, 3);
                                selectedInputsDictCH2["pulseRev"] = SelectedPulsesCH2;
                            }
                        }

                        // Create a Progress<int> object to report progress
                        var progress = new Progress<int>(i => progressBarChConfig.Value = i);

                        // Run the RetrieveConfiguration method asynchronously
                        await Task.Run(() => RetrieveConfiguration(progress));

                        // Runs after the worker. Without configDone the controls come back; with
                        // it the window closes. A filter-resend failure closes the window either
                        // way.
                        try
                        {
                            if (!configDone)
                            {
                                ConfigSet = false;
                                SendingConfig = false;
                                progressBarChConfig.Value = 0;
                                ResetProgress();
                            }
                            else
                            {
                                SendingConfig = false;
                                ConfigSet = true;
                                Close();
                            }
                            if (!BackwardsCompatible && Filters_Resend_Failed)
                            {
                                Filters_Resend_Failed = false;
                                Exception_Thrown = true;
                                SendingConfig = false;
                                Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch (IOException exception)
                    {
                        MessageBox.Show($"ERROR in sending configuration{exception}",
                            "Send Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
                        Exception_Thrown = true;
                        SendingConfig = false;
                        Close();
                    }
                }
            }
        }

        #endregion Ch1 Send Configuration Control Event Methods

        #region Control Events

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void EnableBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!SimulationMode)
            {
                // Called on the UI thread here, so the password dialog is shown directly. A
                // refused password changes nothing.
                PasswordHandler();
                if (UserSettings.UserPassword)
                {
                    // Ch2EnableMode cycles 2, 1, 0. From 2, a click gives 1 and enables channel 2.
                    // From 1, a click gives 0, which disables channel 2 and resets to 2. The
                    // property is static, so its value carries over to the next window; the
                    // constructor sets 2 when channel 2 is disabled, and SecondChannelEnabled
                    // sets 1 whenever channel 2 is shown as enabled.
                    Ch2EnableMode--;
                    SetEnableInput();
                }
            }
            else
            {
                MessageBox.Show("Settings would be sent to a connected unit.",
                    "Change Configuration",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Writes the enable or disable of channel 2 according to Ch2EnableMode. The disable path
        /// sets the mode to 2 before the second check, so a click runs at most one path.
        /// </summary>
        private async void SetEnableInput()
        {
            if (Ch2EnableMode == 0)
            {
                // Before disabling, the alert and danger not-ok relay settings for channel 2 are
                // written when not-ok reporting is on and channel 2 has relays.
                if (MainWindow.Get_NotOkStatus() && SignalConditionerCH2.HasRelays())
                {
                    Thread.Sleep(100);
                    serialPort.Write("cnr c ch2 r a s d\r");
                    Thread.Sleep(100);
                    serialPort.Write("cnr c ch2 r d s d\r");
                }
                Thread.Sleep(100);
                serialPort.Write("chen c ch2 d\r");
                Thread.Sleep(100);
                ConfigCH2.EnableDisableMode = "d";
                Thread.Sleep(100);
                // "fact" is written right after the disable. The controls are then cleared and
                // greyed.
                serialPort.Write("fact\r");
                Ch2EnableMode = 2;
                
                SetDisabledTextInput();
                PopulateDefaultValuesCH2();
                cbchannel2ID.IsEnabled = false;
                cbchannel2ID.Foreground = Brushes.Gray;
                SeparateChan.IsEnabled = false;
            }
            if (Ch2EnableMode == 1)
            {
                //INPUT Channel 2 - using input from Channel 1
                ConfigCH2.EnableDisableMode = "e";
                // The enable path builds channel 2 from channel 1's stored settings exactly as the
                // access-key path does and runs AccessConfiguration on a worker.
                ImpactMode2Set = SignalConditionerCH1.FullScaleID.Contains("I");
                var enableCH2 = new UnitConfig("ch2", "str2", "ch2", "pwon", "b")
                {
                    Keyways = SignalConditionerCH1.PulseID,
                    EnableDisableMode = "e",
                    ChannelID = $"{cbchannel1ID.SelectedIndex + 2}",
                    CustomChannelID = $"{cbchannel1ID.SelectedIndex + 2}"
                };

                var EnableFS = (ImpactMode2Set) ? "102A" : SignalConditionerCH1.FullScaleID;
                ImpactMode2Set = false;
                enableCH2.ModelPartF = SignalConditionerCH1.InputID + EnableFS.Substring(0, 3)
                                          + SignalConditionerCH1.HighPassID
                                          + SignalConditionerCH1.LowPassID;
                // SelectedFilterCH1 is overwritten with channel 1's stored band-pass; the next
                // send captures it again.
                SelectedFilterCH1 = $"{SignalConditionerCH1.HighPassID}-{SignalConditionerCH1.LowPassID}";
                var channelConfigured = enableCH2.ChannelConfiguration(SignalConditionerCH1.InputID, EnableFS
                                                                    , SelectedFilterCH1
                                                                    , SignalConditionerCH1.SensorOutputID);
                do
                {
                }
                while (!channelConfigured);

                //Filtertaps Decimation
                var filter1 = new Signal_FilterRange();
                if (!BackwardsCompatible)
                {
                    foreach (var filter in FilterRangeList)
                    {
                        if (filter.BandPassID == SignalConditionerCH1.HighPassID + "-" + SignalConditionerCH1.LowPassID)
                        {
                            filter1.ID = filter.ID;
                            filter1.BandPassID = filter.BandPassID;
                            filter1.Decimation = filter.Decimation;
                            break;
                        }
                    }
                }

                //OLD progress
                ProgressGridChConfig.Visibility = Visibility.Visible;
                progressBarChConfig.Value = 0;

                // enable progress bar and set bar to one tenth
                InProgress();
                progressBarChConfig.Value = 10;


                if (!BackwardsCompatible)
                {
                    //Call Filter Taps
                    if (filter1.BandPassID != "0-0" && filter1.BandPassID != "1-4")
                    {
                        DBConnection.GetFilterTaps(enableCH2, filter1);
                    }
                    else
                    {
                        enableCH2.Decimation = "0";
                    }
                }

                var progress = new Progress<int>(i => progressBarChConfig.Value = i);
                await Task.Run(() => AccessConfiguration(progress, enableCH2));

                // After the worker, a filter-resend failure closes the window. Otherwise the
                // button text, channel number and channel 2 combos are refreshed.
                if (Filters_Resend_Failed &&!BackwardsCompatible)
                {
                    Filters_Resend_Failed = false;
                    Exception_Thrown = true;
                    SendingConfig = false;
                    Close();
                }
                else
                {
                    EnableBtn.Content = $"Disable Channel {SignalConditionerCH2.DisplayedNumeral}";
                    cbchannel2ID.SelectedIndex = cbchannel1ID.SelectedIndex + 1;
                    ResetProgress();
                    cbFilterRange1.SelectedIndex = FilterRangeIndex(FilteritemsCh1, SignalConditionerCH1);
                    PopulateChannel2();
                }
            }
        }
        
        /// <summary>
        /// Greys channel 2's options and shows the disabled state without sending anything.
        /// </summary>
        private void SetDisabledTextInput()
        {
            OptionsEnabled(false, (int)Channels.CH2);
            sensorInput.Text = "";
            ch2EnabledBox.Fill =
                UISetter.SetColor(UISetter.UIColors.DIMGRAY);
            EnableBtn.Content = "Enable Channel 2";
        }

        /// <summary>
        /// Lowers the sensor mode by one and applies it. SetSensorInput turns 0 into Dual, so
        /// repeated clicks alternate the modes.
        /// </summary>
        private void SeparateChann_Click(object sender, RoutedEventArgs e)
        {
            Ch2SensorConfigMode--;
            SetSensorInput();
        }

        /// <summary>
        /// Reaching 0 wraps to dual input. Landing on Single applies single input. Any other value
        /// only changes the number.
        /// </summary>
        private void SetSensorInput()
        {
            if (Ch2SensorConfigMode == 0)
            {
                SetDualSensorInput();
                Ch2SensorConfigMode = (int)Ch2SensorModes.Dual;
            }
            if (Ch2SensorConfigMode == (int)Ch2SensorModes.Single)
            {
                SetSingleSensorInput();
            }
        }

        private void SetDualSensorInput()
        {
            sensorInput.Text = "*Dual sensor input  ";
            OptionsEnabled(true, (int)Channels.CH2);
            Console.WriteLine(@"Dual Sensor output mode");
        }

        /// <summary>
        /// In single mode channel 2's input list is rebound to channel 1's list, and the input and
        /// sensor indices are copied before channel 2's controls are locked.
        /// </summary>
        private void SetSingleSensorInput()
        {
            sensorInput.Text = "*Single sensor input";
            if (SignalConditionerCH1.CH2Compatible())
            {
                // Rebinding to InputSignalTypeItems keeps both input combos on the same list, so
                // copied indices select the same entries.
                cbInputSignal2.ItemsSource = InputSignalTypeItems;
                cbInputSignal2.SelectedIndex = cbInputSignal1.SelectedIndex;
                cbSensorOutput2.SelectedIndex = cbSensorOutput1.SelectedIndex;
            }

            EnableSingleSensorMode();

            Console.WriteLine(@"Single Sensor output mode");
        }

        /// <summary>
        /// True only when the unit's stored band-pass equals the chosen one and the unit's filter
        /// checksum matches the table value. A false result makes RetrieveConfiguration resend the
        /// taps.
        /// </summary>
        private bool FiltersMatch(Dictionary<string, string> configDict, Dictionary<string, string> inputDict, string channel)
        {
            var configBpHigh = configDict["bpHigh"];
            var configBpLow = configDict["bpLow"];
            var inputBpHigh = inputDict["bpHigh"];
            var inputBpLow = inputDict["bpLow"];
            // If either half differs, the result is false.
            if (configBpHigh != inputBpHigh && configBpLow != inputBpLow)
            {
                return false;
            }

            if (configBpHigh == inputBpHigh && configBpLow == inputBpLow)
            {
                // "0-0" always returns false, so its filter commands are sent every time.
                if ($"{configBpHigh}-{configBpLow}" == "0-0")
                {
                    return false;
                }
                // High pass "1" checks the first slot of the given channel: FIA1 for "ch1", FIB1
                // for "ch2". Any other channel text falls through to false.
                if (configBpHigh == "1")
                {
                    switch (channel)
                    {
                        case "ch1":
                            return (fTapDict[configBpHigh + "-" + configBpLow] == SignalConditionerCH1.Filter.FIA1CheckSum);
                        case "ch2":
                            return (fTapDict[configBpHigh + "-" + configBpLow] == SignalConditionerCH2.Filter.FIB1CheckSum);
                    }

                }
                else
                {
                    // Other band-passes match if the table value equals channel 1's FIA2 or
                    // channel 2's FIB2 checksum, whichever channel was asked for. Example: "3-5"
                    // is looked up once and compared with both.
                    if (fTapDict[configBpHigh + "-" + configBpLow] == SignalConditionerCH1.Filter.FIA2CheckSum)
                    {
                        return true;
                    }

                    if (fTapDict[configBpHigh + "-" + configBpLow] == SignalConditionerCH2.Filter.FIB2CheckSum)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }
            return false;
        }

        //Restart
        private bool PopulateCHIDNumbers()
        {
            // Appends the numbers 1 to 99, so index i always shows i + 1. Returns false only if
            // adding throws.
            try
            {
                for (var i = 1; i < 100; i++)
                {
                    chidItems.Add(i);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"populateNumbers error " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        private void Cbchannel1ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only simulation mode records the chosen channel numbers.
            if (SimulationMode) ChannelID1 = cbchannel1ID.SelectedValue.ToString();
        }

        private void Cbchannel2ID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SimulationMode) ChannelID2 = cbchannel2ID.SelectedValue.ToString();
        }

        /// <summary>
        /// Hides the shared label and both events combos. The full-scale handlers show them again
        /// for speed ranges.
        /// </summary>
        private void EventsPerRevHidden()
        {
            setUIVisibility(Visibility.Hidden, eventsPerRevText, cbEventsRev1, cbEventsRev2);
        }

        #endregion

        #region Backwards Compatibility - Pre FW12 Methods

        /// <summary>
        /// Backwards-compatible mode builds the high-pass and low-pass lists per input type. Each
        /// channel's combo keeps its own list, while the shared fields point at the latest one.
        /// </summary>
        private void PopulateHPFilter(string inputType)
        {
            HighPassFilterItems = DataSettings.GetHighPassFilterList(inputType);
            cbHPFilter1.ItemsSource = HighPassFilterItems;
            Console.WriteLine(@"HPFilter1Grid source attached");
        }

        private void PopulateLPFilter(string inputType)
        {
            LowPassFilterItems = DataSettings.GetLowPassFilterList(inputType);
            cbLPFilter1.ItemsSource = LowPassFilterItems;
            Console.WriteLine(@"LPFilter1Grid source attached");
        }

        //High Pass change CH1
        private void CbHPFilter1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // These handlers only log the new choice; the values are read again when the
            // configuration is sent.
            if (cbHPFilter1.SelectedValue != null) Console.WriteLine(cbHPFilter1.SelectedValue);
        }

        //Low Pass change CH1
        private void CbLPFilter1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbLPFilter1.SelectedValue != null) Console.WriteLine(cbLPFilter1.SelectedValue);
        }

        private void PopulateHPFilter2(string inputType)
        {
            HighPassFilterItems = DataSettings.GetHighPassFilterList(inputType);
            cbHPFilter2.ItemsSource = HighPassFilterItems;
            Console.WriteLine(@"HPFilter2Grid source attached");
        }

        private void PopulateLPFilter2(string inputType)
        {
            LowPassFilterItems = DataSettings.GetLowPassFilterList(inputType);
            cbLPFilter2.ItemsSource = LowPassFilterItems;
            Console.WriteLine(@"LPFilter2Grid source attached");
        }

        //High Pass change CH2
        private void CbHPFilter2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbHPFilter2.SelectedValue != null) Console.WriteLine($@"{cbHPFilter2.SelectedValue}");
        }

        //Low Pass change CH2
        private void CbLPFilter2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbLPFilter2.SelectedValue != null) Console.WriteLine($@"{cbLPFilter2.SelectedValue}");
        }

        #endregion
    }
}
