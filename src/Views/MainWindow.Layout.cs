/*
 * Builds the whole main window in code, with no markup: a vertically scrolling ScrollViewer holds
 * mwBody, a grid with a six-tab TabControl above three footer texts. InitializeComponent creates
 * each control and names it after its field with nameof. It also sets any fixed label, attaches
 * handlers from other parts of the class, and nests elements with AddChildren. Every element must
 * exist before it is passed to AddChildren or set as a Content or Child, so inner controls are
 * always built before their containers. AddChildren gives each Grid child its own auto-height row
 * in argument order, while StackPanels simply stack their children.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Main window for 5580 Signal Conditioner configuration tool
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Home screen controls
        /// <summary>
        /// Set as the content of the window's ScrollViewer at the end of InitializeComponent, so
        /// the tall tabs scroll. It holds the tab control and the three footer texts. Every field
        /// in this class is null until InitializeComponent has run.
        /// </summary>
        internal Grid mwBody;
        /// <summary>
        /// Added first of the six tabs, in the order Home, Relays, Rod Drop, Advanced Settings,
        /// Impact, Reverse Rotation, so this tab sits at index 0.
        /// </summary>
        internal TabItem homeTab;
        internal Grid Product;
        /// <summary>
        /// The three product texts take rows 0, 1 and 2 of Product in that order and start with no
        /// text.
        /// </summary>
        internal TextBlock LblSerialNoVal;
        internal TextBlock LblFWVersionVal;
        internal TextBlock LblHazardsVal;
        internal Grid Channel1;
        internal TextBlock Channel1ConfigurationLabel;
        internal TextBlock Channel1HeaderHome;
        internal TextBlock FilterBox1;
        internal TextBlock LblModelVal;
        internal TextBlock LblInputSignalTypeVal;
        internal TextBlock LblSensorOutputVal;
        internal TextBlock LblHighPassFilterVal;
        internal TextBlock LblFSRCH1;
        internal TextBlock LblEventsVal;
        internal Grid Channel2;
        internal TextBlock Channel2ConfigurationLabel;
        internal TextBlock Channel2HeaderHome;
        internal TextBlock FilterBox2;
        internal TextBlock LblModelVal2;
        internal TextBlock LblInputSignalTypeVal2;
        internal TextBlock LblSensorOutputVal2;
        internal TextBlock LblHighPassFilterVal2;
        internal TextBlock LblFSRCH2;
        internal TextBlock LblEventsVal2;
        internal Grid Connection;
        /// <summary>
        /// Sized 16 by 16 with no Fill or Stroke set here, so it draws nothing until a brush is
        /// assigned.
        /// </summary>
        internal Ellipse EllipseIndicator;
        internal TextBlock txtConnectionStatus;
        internal Grid ConnectGrid;
        internal Button btnConnect;
        /// <summary>
        /// This TextBlock is the Content of btnConnect, so the button label is changed by setting
        /// this Text, not the button's Content; it starts empty.
        /// </summary>
        internal TextBlock btnConnectText;
        internal Grid ChangeConfigGrid;
        internal Button btnChangeConfig;
        internal Grid RefreshGrid;
        internal Button btnRefresh;
        internal Grid RFGrid;
        internal Button btnRFConfig;
        internal Grid Simulation;
        internal Button btnSimulation;
        /// <summary>
        /// Content of btnSimulation, starting as "Enter Simulation Mode"; relabel the button
        /// through this Text.
        /// </summary>
        internal TextBlock btnSimulationText;
        /// <summary>
        /// ToggleUnitsPrompt runs on Click, which fires for user clicks but not when code sets
        /// IsChecked.
        /// </summary>
        internal CheckBox checkBoxUnits;
        /// <summary>
        /// Nesting runs statusGrid, then diffInput holding channelsIn in row 0 and ch2Enabled in
        /// row 1, then ch2Enabled holding channelTwoEnabledText and channel2EnabledBox; collapsing
        /// an outer grid hides everything inside it.
        /// </summary>
        internal Grid statusGrid;
        internal Grid diffInput;
        internal TextBlock channelsIn;
        internal Grid ch2Enabled;
        internal TextBlock channelTwoEnabledText;
        /// <summary>
        /// A 16 by 16 Rectangle with no Fill or Stroke set here.
        /// </summary>
        internal Rectangle channel2EnabledBox;
        internal Grid RelayType;
        internal TextBlock relaytype;
        /// <summary>
        /// progressText is row 0 and progressBar row 1 of this grid.
        /// </summary>
        internal Grid ProgressGrid;
        internal TextBlock progressText;
        internal ProgressBar progressBar;
        #endregion

        #region Relay screen controls
        internal TabItem switchTab;
        internal TextBlock Channel1ConfigLabelRelayTab;
        internal TextBlock channel1Alert;
        internal TextBlock channel1AlertUnder;
        internal TextBlock ch1ADelayVal;
        internal TextBlock ch1ALatchVal;
        internal TextBlock channel1Danger;
        internal TextBlock channel1DangerUnder;
        internal TextBlock ch1DDelayVal;
        internal TextBlock ch1DLatchVal;
        internal TextBlock ch1FailSafeVal;
        internal TextBlock ch1InputType;
        internal TextBlock ch1FSR;
        internal TextBlock Channel2ConfigLabelRelayTab;
        internal TextBlock channel2Alert;
        internal TextBlock channel2AlertUnder;
        internal TextBlock ch2ADelayVal;
        internal TextBlock ch2ALatchVal;
        internal TextBlock channel2Danger;
        internal TextBlock channel2DangerUnder;
        internal TextBlock ch2DDelayVal;
        internal TextBlock ch2DLatchVal;
        internal TextBlock ch2FailSafeVal;
        internal TextBlock ch2InputType;
        internal TextBlock ch2FSR;
        /// <summary>
        /// The panel holds the Viewbox, not notOkText itself, so showing or hiding must target the
        /// Viewbox.
        /// </summary>
        internal Viewbox notOkViewbox;
        internal TextBlock notOkText;
        /// <summary>
        /// Wraps an unnamed grid whose seven title texts, tooltip images and FSRTitleViewbox fill
        /// rows 0 to 6 in argument order.
        /// </summary>
        internal Border RelayBorder;
        internal TextBlock relayScreenTitle;
        internal TextBlock overText;
        internal TextBlock underText;
        internal Image toolTipLatch;
        internal Image toolTipSens;
        internal Viewbox FSRTitleViewbox;
        internal TextBlock FSRTitle;
        internal Image toolTipFSR;
        internal TextBlock channel1AText;
        internal TextBlock ch1ARodDropText;
        internal TextBlock ch1ARRText;
        /// <summary>
        /// Each level and under-level box of both channels' alert and danger settings uses
        /// TextBox_PreviewKeyDown with TextBox_PreviewTextInput. The time-delay boxes pair the same
        /// key handler with NumericInputPreview, so a filter change must be repeated on all four
        /// boxes of its kind.
        /// </summary>
        internal TextBox ch1AlertLevelTbx;
        internal TextBlock ch1AlertUnits;
        internal TextBox ch1AlertUnderTbx;
        internal TextBlock ch1APositionUnits;
        internal TextBox ch1AlertTimeDelay;
        internal TextBlock channel1AsecText;
        /// <summary>
        /// Each of the twelve relay checkboxes has its own Click handler, which fires only on user
        /// clicks, not when code loads a setting into IsChecked.
        /// </summary>
        internal CheckBox ch1AlertLatch;
        internal CheckBox ch1AlertSensNotOk;
        /// <summary>
        /// Wraps ch1AlertFSRNotOk; the checkbox is never a direct panel child, so visibility is
        /// controlled through this Viewbox. The same holds for the other three FSR viewboxes.
        /// </summary>
        internal Viewbox ch1AlertFSRViewbox;
        internal CheckBox ch1AlertFSRNotOk;
        internal TextBlock channel1DText;
        internal TextBlock ch1DRodDropText;
        internal TextBlock ch1DRRText;
        internal TextBox ch1DangerLevelTbx;
        internal TextBlock ch1DangerUnits;
        internal TextBox ch1DangerUnderTbx;
        internal TextBlock ch1DPositionUnits;
        internal TextBox ch1DangerTimeDelay;
        internal TextBlock channel1DsecText;
        internal CheckBox ch1DangerLatch;
        internal CheckBox ch1DangerSensNotOk;
        internal Viewbox ch1DangerFSRViewbox;
        internal CheckBox ch1DangerFSRNotOk;
        internal TextBlock channel2AText;
        internal TextBlock ch2ARodDropText;
        internal TextBlock ch2ARRText;
        internal TextBox ch2AlertLevelTbx;
        internal TextBlock ch2AlertUnits;
        internal TextBox ch2AlertUnderTbx;
        internal TextBlock ch2APositionUnits;
        internal TextBox ch2AlertTimeDelay;
        internal TextBlock channel2AsecText;
        internal CheckBox ch2AlertLatch;
        internal CheckBox ch2AlertSensNotOk;
        internal Viewbox ch2AlertFSRViewbox;
        internal CheckBox ch2AlertFSRNotOk;
        internal TextBlock channel2DText;
        internal TextBlock ch2DRodDropText;
        internal TextBlock ch2DRRText;
        internal TextBox ch2DangerLevelTbx;
        internal TextBlock ch2DangerUnits;
        internal TextBox ch2DangerUnderTbx;
        internal TextBlock ch2DPositionUnits;
        internal TextBox ch2DangerTimeDelay;
        internal TextBlock channel2DsecText;
        internal CheckBox ch2DangerLatch;
        internal CheckBox ch2DangerSensNotOk;
        internal Viewbox ch2DangerFSRViewbox;
        internal CheckBox ch2DangerFSRNotOk;
        internal TextBlock SILInfoTxt;
        internal Button btnStartupDelay;
        /// <summary>
        /// FailSafe and NotFailSafe share this panel and set no GroupName, so WPF groups them by
        /// parent and checking one unchecks the other. Their handlers run on Checked, which fires
        /// only when a button becomes checked, including when code sets IsChecked.
        /// </summary>
        internal StackPanel NormallyOpenCloseSelect;
        internal RadioButton FailSafe;
        internal RadioButton NotFailSafe;
        internal Button btnSendRelaySettings;
        internal TextBlock notokNote;
        internal Grid RelayProgressGrid;
        internal ProgressBar relayProgressBar;
        #endregion

        #region Rod drop controls
        internal TabItem rodDropTab;
        internal TextBlock ch1RPminLabel;
        internal TextBlock ch1RPminVal;
        internal TextBlock ch1RPzeroLabel;
        internal TextBlock ch1RPzeroVal;
        internal TextBlock ch1RPmaxLabel;
        internal TextBlock ch1RPmaxVal;
        internal TextBlock ch2RPminLabel;
        internal TextBlock ch2RPminVal;
        internal TextBlock ch2RPzeroLabel;
        internal TextBlock ch2RPzeroVal;
        internal TextBlock ch2RPmaxLabel;
        internal TextBlock ch2RPmaxVal;
        internal TextBlock RodDropChannel1Label;
        internal TextBlock ch1L1label;
        /// <summary>
        /// The L1, L2 and RP boxes of both channels use the same key and text filters as the relay
        /// level boxes.
        /// </summary>
        internal TextBox ch1L1InputTB;
        internal TextBlock ch1L1units;
        internal TextBlock ch1L2label;
        internal TextBox ch1L2InputTB;
        internal TextBlock ch1L2units;
        internal TextBlock ch1RPlabel;
        internal TextBox ch1RPInputTB;
        internal TextBlock ch1RPunits;
        internal TextBlock ch1RPnote;
        /// <summary>
        /// GroupName is its own name, so this button is alone in its group. Its handler runs on
        /// Click, which fires on every user click even when the button is already checked, unlike
        /// Checked.
        /// </summary>
        internal RadioButton radioBtnCh1RD;
        internal Button updatech1;
        internal TextBlock ch1RDlabel;
        internal TextBlock calculatedCh1RD;
        internal TextBlock ch1RDunits;
        internal TextBlock RodDropChannel2Label;
        internal TextBlock ch2L1label;
        internal TextBox ch2L1InputTB;
        internal TextBlock ch2L1units;
        internal TextBlock ch2L2label;
        internal TextBox ch2L2InputTB;
        internal TextBlock ch2L2units;
        internal TextBlock ch2RPlabel;
        internal TextBox ch2RPInputTB;
        internal TextBlock ch2RPunits;
        internal TextBlock ch2RPnote;
        internal RadioButton radioBtnCh2RD;
        internal Button updatech2;
        internal TextBlock ch2RDlabel;
        internal TextBlock calculatedCh2RD;
        internal TextBlock ch2RDunits;
        #endregion

        #region Advanced settings controls
        internal TabItem advancedSettings;
        internal Grid ch1DirectionBox;
        internal TextBlock directionCH1Text;
        /// <summary>
        /// No items are added here. SelectionChanged fires for any selection change, including one
        /// made from code.
        /// </summary>
        internal ComboBox direction4_20CH1;
        internal Grid ch2DirectionBox;
        internal TextBlock directionCH2Text;
        internal ComboBox direction4_20CH2;
        internal Button btnSendSettings;
        /// <summary>
        /// Holds seven elements in rows 0 to 6: the two texts, TunningBorder1,
        /// RecordScaleValuesMsg, TunningBorder2, and the two buttons.
        /// </summary>
        internal Grid SA6350Fix;
        internal TextBlock advancedSettingsSA6350Text;
        internal TextBlock snTunningText;
        internal Border TunningBorder1;
        internal Grid TunningGrid1;
        internal TextBlock ch1ScaleText;
        internal TextBlock ch1ScaleTunningText;
        internal TextBox Ch1ScaleInfo;
        internal TextBox ch1ScaleInputText;
        internal Button btnCh1SetSCale;
        /// <summary>
        /// An empty grid in row 3 of SA6350Fix between the two tuning borders; its auto-height row
        /// takes no space until it gets content.
        /// </summary>
        internal Grid RecordScaleValuesMsg;
        internal Border TunningBorder2;
        internal Grid TunningGrid2;
        internal TextBlock ch2ScaleText;
        internal TextBlock ch2ScaleTunningText;
        internal TextBox Ch2ScaleInfo;
        internal TextBox ch2ScaleInputText;
        internal Button btnCh2SetSCale;
        internal Button BtnStartTunning;
        /// <summary>
        /// Content of BtnStartTunning, starting as "Start Tunning"; BtnTunningConnectText plays the
        /// same role for BtnTunningConnect.
        /// </summary>
        internal TextBlock BtnStartTunningText;
        internal Button BtnTunningConnect;
        internal TextBlock BtnTunningConnectText;
        #endregion

        #region Impact controls
        internal TabItem impactTab;
        internal Border ImpactBorder1;
        internal Image toolTipImpactCH1;
        internal TextBlock ImpactChannel1Label;
        internal TextBlock actualThresholdLabelCH1;
        internal TextBox actualPkValueCH1;
        internal TextBlock actualThresholdUnitsCH1;
        internal Button btnGetPkCH1;
        internal TextBlock thresholdInputLabelCH1;
        /// <summary>
        /// NumericInputPreview filters typed text, but TextChanged fires for every change,
        /// including assignments to Text from code. The RPM boxes and the channel 2 boxes are wired
        /// the same way.
        /// </summary>
        internal TextBox thresholdInputTextCH1;
        internal TextBlock thresholdInputUnitsCH1;
        internal TextBlock rpmLabelCH1;
        internal TextBox rpmInputTextCH1;
        internal TextBlock rpmCH1;
        /// <summary>
        /// Sets no GroupName and is the only RadioButton in its unnamed grid, so it forms a group
        /// alone; its handler runs on Click. iradioBtnCH2 is set up the same way.
        /// </summary>
        internal RadioButton iradioBtnCH1;
        internal TextBlock currentValuesLabelCH1;
        internal TextBlock currentThresholdLabelCH1;
        internal Image toolTipCurrentThresholdCH1;
        internal TextBox currentThresholdCH1;
        internal TextBlock currentThresholdUnitsCH1;
        internal TextBlock cycleTimeLabelCH1;
        internal Image toolTipImpactCycleTimeCH1;
        internal TextBox cycleTimeCH1;
        internal TextBlock cycleTimeUnitsCH1;
        internal TextBlock resetTimeLabelCH1;
        internal Image toolTipImpactResetTimeCH1;
        internal TextBox resetTimeCH1;
        internal TextBlock resetTimeUnitsCH1;
        internal Button btnImpactResetCH1;
        internal Button btnImpactSendCH1;
        internal Border ImpactBorder2;
        internal Image toolTipImpactCH2;
        internal TextBlock ImpactChannel2Label;
        internal TextBlock actualThresholdLabelCH2;
        internal TextBox actualPkValueCH2;
        internal TextBlock actualThresholdUnitsCH2;
        internal Button btnGetPkCH2;
        internal TextBlock thresholdInputLabelCH2;
        internal TextBox thresholdInputTextCH2;
        internal TextBlock thresholdInputUnitsCH2;
        internal TextBlock rpmLabelCH2;
        internal TextBox rpmInputTextCH2;
        internal TextBlock rpmCH2;
        internal RadioButton iradioBtnCH2;
        internal TextBlock currentValuesLabelCH2;
        internal TextBlock currentThresholdLabelCH2;
        internal Image toolTipCurrentThresholdCH2;
        internal TextBox currentThresholdCH2;
        internal TextBlock currentThresholdUnitsCH2;
        internal TextBlock cycleTimeLabelCH2;
        internal Image toolTipImpactCycleTimeCH2;
        internal TextBox cycleTimeCH2;
        internal TextBlock cycleTimeUnitsCH2;
        internal TextBlock resetTimeLabelCH2;
        internal Image toolTipImpactResetTimeCH2;
        internal TextBox resetTimeCH2;
        internal TextBlock resetTimeUnitsCH2;
        internal Button btnImpactResetCH2;
        internal Button btnImpactSendCH2;
        /// <summary>
        /// Placed after both channel borders, in the third slot of the impact StackPanel.
        /// </summary>
        internal Grid ImpactProgressGrid;
        internal ProgressBar impactProgressBar;
        #endregion

        #region Rod balance controls
        /// <summary>
        /// Added last, so this tab sits at index 5 of the TabControl.
        /// </summary>
        internal TabItem rrTab;
        internal Image toolTipRR;
        internal Grid rrDirectionBox;
        internal TextBlock rrDirectionText;
        /// <summary>
        /// Items are the strings "CW" at index 0 and "CCW" at index 1. No selection is set, so
        /// SelectedIndex is -1 and SelectedItem is null until a choice is made; no SelectionChanged
        /// handler is attached here.
        /// </summary>
        internal ComboBox rrDirectionSelect;
        internal TextBlock rrCWText;
        internal TextBlock rrCCWText;
        internal Grid rrProbeAngleBox;
        internal TextBlock rrProbeAngleText;
        internal TextBlock rrProbeAngleSliderText;
        /// <summary>
        /// No Minimum, Maximum or handler is set here, so the slider keeps the WPF default range of
        /// 0 to 10.
        /// </summary>
        internal Slider rrProbeAngleSlider;
        internal TextBlock rrProbeAngleTextNote;
        internal Grid rrButtonBox;
        /// <summary>
        /// Content is rrButtonText, which starts empty, so the button shows no label until that
        /// Text is set.
        /// </summary>
        internal Button btnEnableRR;
        internal TextBlock rrButtonText;
        internal TextBlock rrEnabledText;
        internal Button btnUpdateRR;
        #endregion

        #region Footer controls
        /// <summary>
        /// The three footer texts take rows 1, 2 and 3 of mwBody, under the TabControl in row 0;
        /// all rows are auto height, so the ScrollViewer scrolls once their total exceeds the
        /// window.
        /// </summary>
        internal TextBlock LblSIL;
        internal TextBlock txtDBVersion;
        internal TextBlock txtSWVersion;
        #endregion

        /// <summary>
        /// Builds the window layout and wires the control events
        /// </summary>
        private void InitializeComponent()
        {
            mwBody = new Grid { Name = nameof(mwBody) };
            var tabs = new TabControl();

            #region Home screen
            homeTab = new TabItem { Name = nameof(homeTab), Header = "Home" };
            var homePanel = new StackPanel();
            homeTab.Content = homePanel;

            Product = new Grid { Name = nameof(Product) };
            LblSerialNoVal = new TextBlock { Name = nameof(LblSerialNoVal) };
            LblFWVersionVal = new TextBlock { Name = nameof(LblFWVersionVal) };
            LblHazardsVal = new TextBlock { Name = nameof(LblHazardsVal) };
            AddChildren(Product, LblSerialNoVal, LblFWVersionVal, LblHazardsVal);

            Channel1 = new Grid { Name = nameof(Channel1) };
            Channel1ConfigurationLabel = new TextBlock { Name = nameof(Channel1ConfigurationLabel), Text = "Channel 1 Configuration" };
            Channel1HeaderHome = new TextBlock { Name = nameof(Channel1HeaderHome) };
            FilterBox1 = new TextBlock { Name = nameof(FilterBox1) };
            LblModelVal = new TextBlock { Name = nameof(LblModelVal) };
            LblInputSignalTypeVal = new TextBlock { Name = nameof(LblInputSignalTypeVal) };
            LblSensorOutputVal = new TextBlock { Name = nameof(LblSensorOutputVal) };
            LblHighPassFilterVal = new TextBlock { Name = nameof(LblHighPassFilterVal) };
            LblFSRCH1 = new TextBlock { Name = nameof(LblFSRCH1) };
            LblEventsVal = new TextBlock { Name = nameof(LblEventsVal) };
            AddChildren(Channel1, Channel1ConfigurationLabel, Channel1HeaderHome, FilterBox1, LblModelVal,
                LblInputSignalTypeVal, LblSensorOutputVal, LblHighPassFilterVal, LblFSRCH1, LblEventsVal);

            Channel2 = new Grid { Name = nameof(Channel2) };
            Channel2ConfigurationLabel = new TextBlock { Name = nameof(Channel2ConfigurationLabel) };
            Channel2HeaderHome = new TextBlock { Name = nameof(Channel2HeaderHome) };
            FilterBox2 = new TextBlock { Name = nameof(FilterBox2) };
            LblModelVal2 = new TextBlock { Name = nameof(LblModelVal2) };
            LblInputSignalTypeVal2 = new TextBlock { Name = nameof(LblInputSignalTypeVal2) };
            LblSensorOutputVal2 = new TextBlock { Name = nameof(LblSensorOutputVal2) };
            LblHighPassFilterVal2 = new TextBlock { Name = nameof(LblHighPassFilterVal2) };
            LblFSRCH2 = new TextBlock { Name = nameof(LblFSRCH2) };
            LblEventsVal2 = new TextBlock { Name = nameof(LblEventsVal2) };
            AddChildren(Channel2, Channel2ConfigurationLabel, Channel2HeaderHome, FilterBox2, LblModelVal2,
                LblInputSignalTypeVal2, LblSensorOutputVal2, LblHighPassFilterVal2, LblFSRCH2, LblEventsVal2);

            Connection = new Grid { Name = nameof(Connection) };
            EllipseIndicator = new Ellipse { Name = nameof(EllipseIndicator), Width = 16, Height = 16 };
            txtConnectionStatus = new TextBlock { Name = nameof(txtConnectionStatus) };
            AddChildren(Connection, EllipseIndicator, txtConnectionStatus);

            ConnectGrid = new Grid { Name = nameof(ConnectGrid) };
            btnConnectText = new TextBlock { Name = nameof(btnConnectText) };
            btnConnect = new Button { Name = nameof(btnConnect), Content = btnConnectText };
            btnConnect.Click += BtnConnect_Click;
            AddChildren(ConnectGrid, btnConnect);

            ChangeConfigGrid = new Grid { Name = nameof(ChangeConfigGrid) };
            btnChangeConfig = new Button { Name = nameof(btnChangeConfig), Content = "Change Configuration" };
            btnChangeConfig.Click += BtnChangeConfig_Click;
            AddChildren(ChangeConfigGrid, btnChangeConfig);

            RefreshGrid = new Grid { Name = nameof(RefreshGrid) };
            btnRefresh = new Button { Name = nameof(btnRefresh), Content = "Refresh" };
            btnRefresh.Click += BtnRefresh_Click;
            AddChildren(RefreshGrid, btnRefresh);

            RFGrid = new Grid { Name = nameof(RFGrid) };
            btnRFConfig = new Button { Name = nameof(btnRFConfig), Content = "Restore Factory Configuration" };
            btnRFConfig.Click += BtnRFConfig_Click;
            AddChildren(RFGrid, btnRFConfig);

            Simulation = new Grid { Name = nameof(Simulation) };
            btnSimulationText = new TextBlock { Name = nameof(btnSimulationText), Text = "Enter Simulation Mode" };
            btnSimulation = new Button { Name = nameof(btnSimulation), Content = btnSimulationText };
            btnSimulation.Click += BtnSimulation_Click;
            AddChildren(Simulation, btnSimulation);

            checkBoxUnits = new CheckBox { Name = nameof(checkBoxUnits), Content = "Metric Units" };
            checkBoxUnits.Click += ToggleUnitsPrompt;

            statusGrid = new Grid { Name = nameof(statusGrid) };
            diffInput = new Grid { Name = nameof(diffInput) };
            channelsIn = new TextBlock { Name = nameof(channelsIn) };
            ch2Enabled = new Grid { Name = nameof(ch2Enabled) };
            channelTwoEnabledText = new TextBlock { Name = nameof(channelTwoEnabledText) };
            channel2EnabledBox = new Rectangle { Name = nameof(channel2EnabledBox), Width = 16, Height = 16 };
            AddChildren(ch2Enabled, channelTwoEnabledText, channel2EnabledBox);
            AddChildren(diffInput, channelsIn, ch2Enabled);
            AddChildren(statusGrid, diffInput);

            RelayType = new Grid { Name = nameof(RelayType) };
            relaytype = new TextBlock { Name = nameof(relaytype) };
            AddChildren(RelayType, relaytype);

            ProgressGrid = new Grid { Name = nameof(ProgressGrid) };
            progressText = new TextBlock { Name = nameof(progressText) };
            progressBar = new ProgressBar { Name = nameof(progressBar) };
            AddChildren(ProgressGrid, progressText, progressBar);

            AddChildren(homePanel, Product, Channel1, Channel2, Connection, ConnectGrid, ChangeConfigGrid,
                RefreshGrid, RFGrid, Simulation, checkBoxUnits, statusGrid, RelayType, ProgressGrid);
            #endregion

            #region Relay screen
            switchTab = new TabItem { Name = nameof(switchTab), Header = "Relays" };
            var relayPanel = new StackPanel();
            switchTab.Content = relayPanel;

            Channel1ConfigLabelRelayTab = new TextBlock { Name = nameof(Channel1ConfigLabelRelayTab), Text = "Channel 1 Configuration" };
            channel1Alert = new TextBlock { Name = nameof(channel1Alert) };
            channel1AlertUnder = new TextBlock { Name = nameof(channel1AlertUnder) };
            ch1ADelayVal = new TextBlock { Name = nameof(ch1ADelayVal) };
            ch1ALatchVal = new TextBlock { Name = nameof(ch1ALatchVal) };
            channel1Danger = new TextBlock { Name = nameof(channel1Danger) };
            channel1DangerUnder = new TextBlock { Name = nameof(channel1DangerUnder) };
            ch1DDelayVal = new TextBlock { Name = nameof(ch1DDelayVal) };
            ch1DLatchVal = new TextBlock { Name = nameof(ch1DLatchVal) };
            ch1FailSafeVal = new TextBlock { Name = nameof(ch1FailSafeVal) };
            ch1InputType = new TextBlock { Name = nameof(ch1InputType) };
            ch1FSR = new TextBlock { Name = nameof(ch1FSR) };
            Channel2ConfigLabelRelayTab = new TextBlock { Name = nameof(Channel2ConfigLabelRelayTab), Text = "Channel 2 Configuration" };
            channel2Alert = new TextBlock { Name = nameof(channel2Alert) };
            channel2AlertUnder = new TextBlock { Name = nameof(channel2AlertUnder) };
            ch2ADelayVal = new TextBlock { Name = nameof(ch2ADelayVal) };
            ch2ALatchVal = new TextBlock { Name = nameof(ch2ALatchVal) };
            channel2Danger = new TextBlock { Name = nameof(channel2Danger) };
            channel2DangerUnder = new TextBlock { Name = nameof(channel2DangerUnder) };
            ch2DDelayVal = new TextBlock { Name = nameof(ch2DDelayVal) };
            ch2DLatchVal = new TextBlock { Name = nameof(ch2DLatchVal) };
            ch2FailSafeVal = new TextBlock { Name = nameof(ch2FailSafeVal) };
            ch2InputType = new TextBlock { Name = nameof(ch2InputType) };
            ch2FSR = new TextBlock { Name = nameof(ch2FSR) };

            notOkText = new TextBlock { Name = nameof(notOkText) };
            notOkViewbox = new Viewbox { Name = nameof(notOkViewbox), Child = notOkText };

            relayScreenTitle = new TextBlock { Name = nameof(relayScreenTitle), Text = "Relay Settings" };
            overText = new TextBlock { Name = nameof(overText), Text = "Over" };
            underText = new TextBlock { Name = nameof(underText), Text = "Under" };
            toolTipLatch = new Image { Name = nameof(toolTipLatch) };
            toolTipSens = new Image { Name = nameof(toolTipSens) };
            FSRTitle = new TextBlock { Name = nameof(FSRTitle) };
            FSRTitleViewbox = new Viewbox { Name = nameof(FSRTitleViewbox), Child = FSRTitle };
            toolTipFSR = new Image { Name = nameof(toolTipFSR) };
            var relayTitleGrid = new Grid();
            AddChildren(relayTitleGrid, relayScreenTitle, overText, underText, toolTipLatch, toolTipSens,
                FSRTitleViewbox, toolTipFSR);
            RelayBorder = new Border { Name = nameof(RelayBorder), Child = relayTitleGrid };

            // Channel 1 alert settings
            channel1AText = new TextBlock { Name = nameof(channel1AText), Text = "Channel 1 Alert" };
            ch1ARodDropText = new TextBlock { Name = nameof(ch1ARodDropText) };
            ch1ARRText = new TextBlock { Name = nameof(ch1ARRText) };
            ch1AlertLevelTbx = new TextBox { Name = nameof(ch1AlertLevelTbx) };
            ch1AlertLevelTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1AlertLevelTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch1AlertUnits = new TextBlock { Name = nameof(ch1AlertUnits) };
            ch1AlertUnderTbx = new TextBox { Name = nameof(ch1AlertUnderTbx) };
            ch1AlertUnderTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1AlertUnderTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch1APositionUnits = new TextBlock { Name = nameof(ch1APositionUnits) };
            ch1AlertTimeDelay = new TextBox { Name = nameof(ch1AlertTimeDelay) };
            ch1AlertTimeDelay.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1AlertTimeDelay.PreviewTextInput += NumericInputPreview;
            channel1AsecText = new TextBlock { Name = nameof(channel1AsecText), Text = "sec" };
            ch1AlertLatch = new CheckBox { Name = nameof(ch1AlertLatch), Content = "Latch" };
            ch1AlertLatch.Click += Ch1AlertLatch_Click;
            ch1AlertSensNotOk = new CheckBox { Name = nameof(ch1AlertSensNotOk), Content = "Sensor Not OK" };
            ch1AlertSensNotOk.Click += Ch1AlertSensNotOk_Click;
            ch1AlertFSRNotOk = new CheckBox { Name = nameof(ch1AlertFSRNotOk), Content = "FSR Not OK" };
            ch1AlertFSRNotOk.Click += Ch1AlertFSRNotOk_Click;
            ch1AlertFSRViewbox = new Viewbox { Name = nameof(ch1AlertFSRViewbox), Child = ch1AlertFSRNotOk };

            // Channel 1 danger settings
            channel1DText = new TextBlock { Name = nameof(channel1DText), Text = "Channel 1 Danger" };
            ch1DRodDropText = new TextBlock { Name = nameof(ch1DRodDropText) };
            ch1DRRText = new TextBlock { Name = nameof(ch1DRRText) };
            ch1DangerLevelTbx = new TextBox { Name = nameof(ch1DangerLevelTbx) };
            ch1DangerLevelTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1DangerLevelTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch1DangerUnits = new TextBlock { Name = nameof(ch1DangerUnits) };
            ch1DangerUnderTbx = new TextBox { Name = nameof(ch1DangerUnderTbx) };
            ch1DangerUnderTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1DangerUnderTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch1DPositionUnits = new TextBlock { Name = nameof(ch1DPositionUnits) };
            ch1DangerTimeDelay = new TextBox { Name = nameof(ch1DangerTimeDelay) };
            ch1DangerTimeDelay.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1DangerTimeDelay.PreviewTextInput += NumericInputPreview;
            channel1DsecText = new TextBlock { Name = nameof(channel1DsecText), Text = "sec" };
            ch1DangerLatch = new CheckBox { Name = nameof(ch1DangerLatch), Content = "Latch" };
            ch1DangerLatch.Click += Ch1DangerLatch_Click;
            ch1DangerSensNotOk = new CheckBox { Name = nameof(ch1DangerSensNotOk), Content = "Sensor Not OK" };
            ch1DangerSensNotOk.Click += Ch1DangerSensNotOk_Click;
            ch1DangerFSRNotOk = new CheckBox { Name = nameof(ch1DangerFSRNotOk), Content = "FSR Not OK" };
            ch1DangerFSRNotOk.Click += Ch1DangerFSRNotOk_Click;
            ch1DangerFSRViewbox = new Viewbox { Name = nameof(ch1DangerFSRViewbox), Child = ch1DangerFSRNotOk };

            // Channel 2 alert settings
            channel2AText = new TextBlock { Name = nameof(channel2AText), Text = "Channel 2 Alert" };
            ch2ARodDropText = new TextBlock { Name = nameof(ch2ARodDropText) };
            ch2ARRText = new TextBlock { Name = nameof(ch2ARRText) };
            ch2AlertLevelTbx = new TextBox { Name = nameof(ch2AlertLevelTbx) };
            ch2AlertLevelTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2AlertLevelTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch2AlertUnits = new TextBlock { Name = nameof(ch2AlertUnits) };
            ch2AlertUnderTbx = new TextBox { Name = nameof(ch2AlertUnderTbx) };
            ch2AlertUnderTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2AlertUnderTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch2APositionUnits = new TextBlock { Name = nameof(ch2APositionUnits) };
            ch2AlertTimeDelay = new TextBox { Name = nameof(ch2AlertTimeDelay) };
            ch2AlertTimeDelay.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2AlertTimeDelay.PreviewTextInput += NumericInputPreview;
            channel2AsecText = new TextBlock { Name = nameof(channel2AsecText), Text = "sec" };
            ch2AlertLatch = new CheckBox { Name = nameof(ch2AlertLatch), Content = "Latch" };
            ch2AlertLatch.Click += Ch2AlertLatch_Click;
            ch2AlertSensNotOk = new CheckBox { Name = nameof(ch2AlertSensNotOk), Content = "Sensor Not OK" };
            ch2AlertSensNotOk.Click += Ch2AlertSensNotOk_Click;
            ch2AlertFSRNotOk = new CheckBox { Name = nameof(ch2AlertFSRNotOk), Content = "FSR Not OK" };
            ch2AlertFSRNotOk.Click += Ch2AlertFSRNotOk_Click;
            ch2AlertFSRViewbox = new Viewbox { Name = nameof(ch2AlertFSRViewbox), Child = ch2AlertFSRNotOk };

            // Channel 2 danger settings
            channel2DText = new TextBlock { Name = nameof(channel2DText), Text = "Channel 2 Danger" };
            ch2DRodDropText = new TextBlock { Name = nameof(ch2DRodDropText) };
            ch2DRRText = new TextBlock { Name = nameof(ch2DRRText) };
            ch2DangerLevelTbx = new TextBox { Name = nameof(ch2DangerLevelTbx) };
            ch2DangerLevelTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2DangerLevelTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch2DangerUnits = new TextBlock { Name = nameof(ch2DangerUnits) };
            ch2DangerUnderTbx = new TextBox { Name = nameof(ch2DangerUnderTbx) };
            ch2DangerUnderTbx.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2DangerUnderTbx.PreviewTextInput += TextBox_PreviewTextInput;
            ch2DPositionUnits = new TextBlock { Name = nameof(ch2DPositionUnits) };
            ch2DangerTimeDelay = new TextBox { Name = nameof(ch2DangerTimeDelay) };
            ch2DangerTimeDelay.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2DangerTimeDelay.PreviewTextInput += NumericInputPreview;
            channel2DsecText = new TextBlock { Name = nameof(channel2DsecText), Text = "sec" };
            ch2DangerLatch = new CheckBox { Name = nameof(ch2DangerLatch), Content = "Latch" };
            ch2DangerLatch.Click += Ch2DangerLatch_Click;
            ch2DangerSensNotOk = new CheckBox { Name = nameof(ch2DangerSensNotOk), Content = "Sensor Not OK" };
            ch2DangerSensNotOk.Click += Ch2DangerSensNotOk_Click;
            ch2DangerFSRNotOk = new CheckBox { Name = nameof(ch2DangerFSRNotOk), Content = "FSR Not OK" };
            ch2DangerFSRNotOk.Click += Ch2DangerFSRNotOk_Click;
            ch2DangerFSRViewbox = new Viewbox { Name = nameof(ch2DangerFSRViewbox), Child = ch2DangerFSRNotOk };

            SILInfoTxt = new TextBlock { Name = nameof(SILInfoTxt) };
            btnStartupDelay = new Button { Name = nameof(btnStartupDelay), Content = "Startup Delay" };
            btnStartupDelay.Click += BtnStartUpDelay_Click;

            NormallyOpenCloseSelect = new StackPanel { Name = nameof(NormallyOpenCloseSelect) };
            FailSafe = new RadioButton { Name = nameof(FailSafe), Content = "Fail Safe" };
            FailSafe.Checked += RadioButtonFailSafe_Checked;
            NotFailSafe = new RadioButton { Name = nameof(NotFailSafe), Content = "Not Fail Safe" };
            NotFailSafe.Checked += RadioButtonNotFailSafe_Checked;
            AddChildren(NormallyOpenCloseSelect, FailSafe, NotFailSafe);

            btnSendRelaySettings = new Button { Name = nameof(btnSendRelaySettings), Content = "Send Relay Settings" };
            btnSendRelaySettings.Click += BtnSendRelaySettings_Click;
            notokNote = new TextBlock { Name = nameof(notokNote) };

            RelayProgressGrid = new Grid { Name = nameof(RelayProgressGrid) };
            relayProgressBar = new ProgressBar { Name = nameof(relayProgressBar) };
            AddChildren(RelayProgressGrid, relayProgressBar);

            AddChildren(relayPanel,
                Channel1ConfigLabelRelayTab, channel1Alert, channel1AlertUnder, ch1ADelayVal, ch1ALatchVal,
                channel1Danger, channel1DangerUnder, ch1DDelayVal, ch1DLatchVal, ch1FailSafeVal, ch1InputType, ch1FSR,
                Channel2ConfigLabelRelayTab, channel2Alert, channel2AlertUnder, ch2ADelayVal, ch2ALatchVal,
                channel2Danger, channel2DangerUnder, ch2DDelayVal, ch2DLatchVal, ch2FailSafeVal, ch2InputType, ch2FSR,
                notOkViewbox, RelayBorder,
                channel1AText, ch1ARodDropText, ch1ARRText, ch1AlertLevelTbx, ch1AlertUnits, ch1AlertUnderTbx,
                ch1APositionUnits, ch1AlertTimeDelay, channel1AsecText, ch1AlertLatch, ch1AlertSensNotOk, ch1AlertFSRViewbox,
                channel1DText, ch1DRodDropText, ch1DRRText, ch1DangerLevelTbx, ch1DangerUnits, ch1DangerUnderTbx,
                ch1DPositionUnits, ch1DangerTimeDelay, channel1DsecText, ch1DangerLatch, ch1DangerSensNotOk, ch1DangerFSRViewbox,
                channel2AText, ch2ARodDropText, ch2ARRText, ch2AlertLevelTbx, ch2AlertUnits, ch2AlertUnderTbx,
                ch2APositionUnits, ch2AlertTimeDelay, channel2AsecText, ch2AlertLatch, ch2AlertSensNotOk, ch2AlertFSRViewbox,
                channel2DText, ch2DRodDropText, ch2DRRText, ch2DangerLevelTbx, ch2DangerUnits, ch2DangerUnderTbx,
                ch2DPositionUnits, ch2DangerTimeDelay, channel2DsecText, ch2DangerLatch, ch2DangerSensNotOk, ch2DangerFSRViewbox,
                SILInfoTxt, btnStartupDelay, NormallyOpenCloseSelect, btnSendRelaySettings, notokNote, RelayProgressGrid);
            #endregion

            #region Rod drop
            rodDropTab = new TabItem { Name = nameof(rodDropTab), Header = "Rod Drop" };
            var rodDropPanel = new StackPanel();
            rodDropTab.Content = rodDropPanel;

            ch1RPminLabel = new TextBlock { Name = nameof(ch1RPminLabel), Text = "RP Min" };
            ch1RPminVal = new TextBlock { Name = nameof(ch1RPminVal) };
            ch1RPzeroLabel = new TextBlock { Name = nameof(ch1RPzeroLabel), Text = "RP Zero" };
            ch1RPzeroVal = new TextBlock { Name = nameof(ch1RPzeroVal) };
            ch1RPmaxLabel = new TextBlock { Name = nameof(ch1RPmaxLabel), Text = "RP Max" };
            ch1RPmaxVal = new TextBlock { Name = nameof(ch1RPmaxVal) };
            ch2RPminLabel = new TextBlock { Name = nameof(ch2RPminLabel), Text = "RP Min" };
            ch2RPminVal = new TextBlock { Name = nameof(ch2RPminVal) };
            ch2RPzeroLabel = new TextBlock { Name = nameof(ch2RPzeroLabel), Text = "RP Zero" };
            ch2RPzeroVal = new TextBlock { Name = nameof(ch2RPzeroVal) };
            ch2RPmaxLabel = new TextBlock { Name = nameof(ch2RPmaxLabel), Text = "RP Max" };
            ch2RPmaxVal = new TextBlock { Name = nameof(ch2RPmaxVal) };

            RodDropChannel1Label = new TextBlock { Name = nameof(RodDropChannel1Label), Text = "Channel 1" };
            ch1L1label = new TextBlock { Name = nameof(ch1L1label), Text = "L1" };
            ch1L1InputTB = new TextBox { Name = nameof(ch1L1InputTB) };
            ch1L1InputTB.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1L1InputTB.PreviewTextInput += TextBox_PreviewTextInput;
            ch1L1units = new TextBlock { Name = nameof(ch1L1units) };
            ch1L2label = new TextBlock { Name = nameof(ch1L2label), Text = "L2" };
            ch1L2InputTB = new TextBox { Name = nameof(ch1L2InputTB) };
            ch1L2InputTB.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1L2InputTB.PreviewTextInput += TextBox_PreviewTextInput;
            ch1L2units = new TextBlock { Name = nameof(ch1L2units) };
            ch1RPlabel = new TextBlock { Name = nameof(ch1RPlabel), Text = "RP" };
            ch1RPInputTB = new TextBox { Name = nameof(ch1RPInputTB) };
            ch1RPInputTB.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch1RPInputTB.PreviewTextInput += TextBox_PreviewTextInput;
            ch1RPunits = new TextBlock { Name = nameof(ch1RPunits) };
            ch1RPnote = new TextBlock { Name = nameof(ch1RPnote) };
            radioBtnCh1RD = new RadioButton { Name = nameof(radioBtnCh1RD), GroupName = nameof(radioBtnCh1RD), Content = "Enable Rod Drop" };
            radioBtnCh1RD.Click += RodDropEnableCH1_Checked;
            updatech1 = new Button { Name = nameof(updatech1), Content = "Update" };
            updatech1.Click += RodDropUpdateCH1_Click;
            ch1RDlabel = new TextBlock { Name = nameof(ch1RDlabel), Text = "RD" };
            calculatedCh1RD = new TextBlock { Name = nameof(calculatedCh1RD) };
            ch1RDunits = new TextBlock { Name = nameof(ch1RDunits) };

            RodDropChannel2Label = new TextBlock { Name = nameof(RodDropChannel2Label), Text = "Channel 2" };
            ch2L1label = new TextBlock { Name = nameof(ch2L1label), Text = "L1" };
            ch2L1InputTB = new TextBox { Name = nameof(ch2L1InputTB) };
            ch2L1InputTB.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2L1InputTB.PreviewTextInput += TextBox_PreviewTextInput;
            ch2L1units = new TextBlock { Name = nameof(ch2L1units) };
            ch2L2label = new TextBlock { Name = nameof(ch2L2label), Text = "L2" };
            ch2L2InputTB = new TextBox { Name = nameof(ch2L2InputTB) };
            ch2L2InputTB.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2L2InputTB.PreviewTextInput += TextBox_PreviewTextInput;
            ch2L2units = new TextBlock { Name = nameof(ch2L2units) };
            ch2RPlabel = new TextBlock { Name = nameof(ch2RPlabel), Text = "RP" };
            ch2RPInputTB = new TextBox { Name = nameof(ch2RPInputTB) };
            ch2RPInputTB.PreviewKeyDown += TextBox_PreviewKeyDown;
            ch2RPInputTB.PreviewTextInput += TextBox_PreviewTextInput;
            ch2RPunits = new TextBlock { Name = nameof(ch2RPunits) };
            ch2RPnote = new TextBlock { Name = nameof(ch2RPnote) };
            radioBtnCh2RD = new RadioButton { Name = nameof(radioBtnCh2RD), GroupName = nameof(radioBtnCh2RD), Content = "Enable Rod Drop" };
            radioBtnCh2RD.Click += RodDropEnabledCH2_Checked;
            updatech2 = new Button { Name = nameof(updatech2), Content = "Update" };
            updatech2.Click += RodDropUpdateCH2_Click;
            ch2RDlabel = new TextBlock { Name = nameof(ch2RDlabel), Text = "RD" };
            calculatedCh2RD = new TextBlock { Name = nameof(calculatedCh2RD) };
            ch2RDunits = new TextBlock { Name = nameof(ch2RDunits) };

            AddChildren(rodDropPanel,
                ch1RPminLabel, ch1RPminVal, ch1RPzeroLabel, ch1RPzeroVal, ch1RPmaxLabel, ch1RPmaxVal,
                ch2RPminLabel, ch2RPminVal, ch2RPzeroLabel, ch2RPzeroVal, ch2RPmaxLabel, ch2RPmaxVal,
                RodDropChannel1Label, ch1L1label, ch1L1InputTB, ch1L1units, ch1L2label, ch1L2InputTB, ch1L2units,
                ch1RPlabel, ch1RPInputTB, ch1RPunits, ch1RPnote, radioBtnCh1RD, updatech1, ch1RDlabel, calculatedCh1RD, ch1RDunits,
                RodDropChannel2Label, ch2L1label, ch2L1InputTB, ch2L1units, ch2L2label, ch2L2InputTB, ch2L2units,
                ch2RPlabel, ch2RPInputTB, ch2RPunits, ch2RPnote, radioBtnCh2RD, updatech2, ch2RDlabel, calculatedCh2RD, ch2RDunits);
            #endregion

            #region Advanced settings
            advancedSettings = new TabItem { Name = nameof(advancedSettings), Header = "Advanced Settings" };
            var advancedPanel = new StackPanel();
            advancedSettings.Content = advancedPanel;

            ch1DirectionBox = new Grid { Name = nameof(ch1DirectionBox) };
            directionCH1Text = new TextBlock { Name = nameof(directionCH1Text), Text = "Channel 1 Direction" };
            direction4_20CH1 = new ComboBox { Name = nameof(direction4_20CH1) };
            direction4_20CH1.SelectionChanged += Direction4_20_CH1SelectionChanged;
            AddChildren(ch1DirectionBox, directionCH1Text, direction4_20CH1);

            ch2DirectionBox = new Grid { Name = nameof(ch2DirectionBox) };
            directionCH2Text = new TextBlock { Name = nameof(directionCH2Text), Text = "Channel 2 Direction" };
            direction4_20CH2 = new ComboBox { Name = nameof(direction4_20CH2) };
            direction4_20CH2.SelectionChanged += Direction4_20_CH2SelectionChanged;
            AddChildren(ch2DirectionBox, directionCH2Text, direction4_20CH2);

            btnSendSettings = new Button { Name = nameof(btnSendSettings), Content = "Send Settings" };
            btnSendSettings.Click += BtnSendSettings_Click;

            SA6350Fix = new Grid { Name = nameof(SA6350Fix) };
            advancedSettingsSA6350Text = new TextBlock { Name = nameof(advancedSettingsSA6350Text), Text = "Advanced Settings" };
            snTunningText = new TextBlock { Name = nameof(snTunningText) };

            TunningGrid1 = new Grid { Name = nameof(TunningGrid1) };
            ch1ScaleText = new TextBlock { Name = nameof(ch1ScaleText), Text = "Channel 1 Scale" };
            ch1ScaleTunningText = new TextBlock { Name = nameof(ch1ScaleTunningText) };
            Ch1ScaleInfo = new TextBox { Name = nameof(Ch1ScaleInfo) };
            ch1ScaleInputText = new TextBox { Name = nameof(ch1ScaleInputText) };
            btnCh1SetSCale = new Button { Name = nameof(btnCh1SetSCale), Content = "Set Scale" };
            btnCh1SetSCale.Click += BtnSetScaleCh1_Click;
            AddChildren(TunningGrid1, ch1ScaleText, ch1ScaleTunningText, Ch1ScaleInfo, ch1ScaleInputText, btnCh1SetSCale);
            TunningBorder1 = new Border { Name = nameof(TunningBorder1), Child = TunningGrid1 };

            RecordScaleValuesMsg = new Grid { Name = nameof(RecordScaleValuesMsg) };

            TunningGrid2 = new Grid { Name = nameof(TunningGrid2) };
            ch2ScaleText = new TextBlock { Name = nameof(ch2ScaleText), Text = "Channel 2 Scale" };
            ch2ScaleTunningText = new TextBlock { Name = nameof(ch2ScaleTunningText) };
            Ch2ScaleInfo = new TextBox { Name = nameof(Ch2ScaleInfo) };
            ch2ScaleInputText = new TextBox { Name = nameof(ch2ScaleInputText) };
            btnCh2SetSCale = new Button { Name = nameof(btnCh2SetSCale), Content = "Set Scale" };
            btnCh2SetSCale.Click += BtnSetScaleCh2_Click;
            AddChildren(TunningGrid2, ch2ScaleText, ch2ScaleTunningText, Ch2ScaleInfo, ch2ScaleInputText, btnCh2SetSCale);
            TunningBorder2 = new Border { Name = nameof(TunningBorder2), Child = TunningGrid2 };

            BtnStartTunningText = new TextBlock { Name = nameof(BtnStartTunningText), Text = "Start Tunning" };
            BtnStartTunning = new Button { Name = nameof(BtnStartTunning), Content = BtnStartTunningText };
            BtnStartTunning.Click += BtnStartTunning_Click;
            BtnTunningConnectText = new TextBlock { Name = nameof(BtnTunningConnectText), Text = "Connect" };
            BtnTunningConnect = new Button { Name = nameof(BtnTunningConnect), Content = BtnTunningConnectText };
            BtnTunningConnect.Click += BtnTunningConnect_Click;

            AddChildren(SA6350Fix, advancedSettingsSA6350Text, snTunningText, TunningBorder1, RecordScaleValuesMsg,
                TunningBorder2, BtnStartTunning, BtnTunningConnect);

            AddChildren(advancedPanel, ch1DirectionBox, ch2DirectionBox, btnSendSettings, SA6350Fix);
            #endregion

            #region Impact
            impactTab = new TabItem { Name = nameof(impactTab), Header = "Impact" };
            var impactPanel = new StackPanel();
            impactTab.Content = impactPanel;

            toolTipImpactCH1 = new Image { Name = nameof(toolTipImpactCH1) };
            ImpactChannel1Label = new TextBlock { Name = nameof(ImpactChannel1Label), Text = "Channel 1" };
            actualThresholdLabelCH1 = new TextBlock { Name = nameof(actualThresholdLabelCH1), Text = "Actual Threshold" };
            actualPkValueCH1 = new TextBox { Name = nameof(actualPkValueCH1) };
            actualThresholdUnitsCH1 = new TextBlock { Name = nameof(actualThresholdUnitsCH1) };
            btnGetPkCH1 = new Button { Name = nameof(btnGetPkCH1), Content = "Get Peak" };
            btnGetPkCH1.Click += GetImpactPeakCH1_Click;
            thresholdInputLabelCH1 = new TextBlock { Name = nameof(thresholdInputLabelCH1), Text = "Threshold" };
            thresholdInputTextCH1 = new TextBox { Name = nameof(thresholdInputTextCH1) };
            thresholdInputTextCH1.PreviewTextInput += NumericInputPreview;
            thresholdInputTextCH1.TextChanged += ThresholdInputTextCH1_TextChanged;
            thresholdInputUnitsCH1 = new TextBlock { Name = nameof(thresholdInputUnitsCH1) };
            rpmLabelCH1 = new TextBlock { Name = nameof(rpmLabelCH1), Text = "RPM" };
            rpmInputTextCH1 = new TextBox { Name = nameof(rpmInputTextCH1) };
            rpmInputTextCH1.PreviewTextInput += NumericInputPreview;
            rpmInputTextCH1.TextChanged += RPMInputTextCH1_TextChanged;
            rpmCH1 = new TextBlock { Name = nameof(rpmCH1) };
            iradioBtnCH1 = new RadioButton { Name = nameof(iradioBtnCH1) };
            iradioBtnCH1.Click += BtnImpactEnableCH1_Click;
            currentValuesLabelCH1 = new TextBlock { Name = nameof(currentValuesLabelCH1), Text = "Current Values" };
            currentThresholdLabelCH1 = new TextBlock { Name = nameof(currentThresholdLabelCH1), Text = "Current Threshold" };
            toolTipCurrentThresholdCH1 = new Image { Name = nameof(toolTipCurrentThresholdCH1) };
            currentThresholdCH1 = new TextBox { Name = nameof(currentThresholdCH1) };
            currentThresholdUnitsCH1 = new TextBlock { Name = nameof(currentThresholdUnitsCH1) };
            cycleTimeLabelCH1 = new TextBlock { Name = nameof(cycleTimeLabelCH1), Text = "Cycle Time" };
            toolTipImpactCycleTimeCH1 = new Image { Name = nameof(toolTipImpactCycleTimeCH1) };
            cycleTimeCH1 = new TextBox { Name = nameof(cycleTimeCH1) };
            cycleTimeUnitsCH1 = new TextBlock { Name = nameof(cycleTimeUnitsCH1) };
            resetTimeLabelCH1 = new TextBlock { Name = nameof(resetTimeLabelCH1), Text = "Reset Time" };
            toolTipImpactResetTimeCH1 = new Image { Name = nameof(toolTipImpactResetTimeCH1) };
            resetTimeCH1 = new TextBox { Name = nameof(resetTimeCH1) };
            resetTimeUnitsCH1 = new TextBlock { Name = nameof(resetTimeUnitsCH1) };
            btnImpactResetCH1 = new Button { Name = nameof(btnImpactResetCH1), Content = "Reset" };
            btnImpactResetCH1.Click += BtnImpactResetCH1_Click;
            btnImpactSendCH1 = new Button { Name = nameof(btnImpactSendCH1), Content = "Send" };
            btnImpactSendCH1.Click += BtnImpactSendCH1_Click;
            var impactGrid1 = new Grid();
            AddChildren(impactGrid1, toolTipImpactCH1, ImpactChannel1Label, actualThresholdLabelCH1, actualPkValueCH1,
                actualThresholdUnitsCH1, btnGetPkCH1, thresholdInputLabelCH1, thresholdInputTextCH1, thresholdInputUnitsCH1,
                rpmLabelCH1, rpmInputTextCH1, rpmCH1, iradioBtnCH1, currentValuesLabelCH1, currentThresholdLabelCH1,
                toolTipCurrentThresholdCH1, currentThresholdCH1, currentThresholdUnitsCH1, cycleTimeLabelCH1,
                toolTipImpactCycleTimeCH1, cycleTimeCH1, cycleTimeUnitsCH1, resetTimeLabelCH1, toolTipImpactResetTimeCH1,
                resetTimeCH1, resetTimeUnitsCH1, btnImpactResetCH1, btnImpactSendCH1);
            ImpactBorder1 = new Border { Name = nameof(ImpactBorder1), Child = impactGrid1 };

            toolTipImpactCH2 = new Image { Name = nameof(toolTipImpactCH2) };
            ImpactChannel2Label = new TextBlock { Name = nameof(ImpactChannel2Label), Text = "Channel 2" };
            actualThresholdLabelCH2 = new TextBlock { Name = nameof(actualThresholdLabelCH2), Text = "Actual Threshold" };
            actualPkValueCH2 = new TextBox { Name = nameof(actualPkValueCH2) };
            actualThresholdUnitsCH2 = new TextBlock { Name = nameof(actualThresholdUnitsCH2) };
            btnGetPkCH2 = new Button { Name = nameof(btnGetPkCH2), Content = "Get Peak" };
            btnGetPkCH2.Click += GetImpactPeakCH2_Click;
            thresholdInputLabelCH2 = new TextBlock { Name = nameof(thresholdInputLabelCH2), Text = "Threshold" };
            thresholdInputTextCH2 = new TextBox { Name = nameof(thresholdInputTextCH2) };
            thresholdInputTextCH2.PreviewTextInput += NumericInputPreview;
            thresholdInputTextCH2.TextChanged += ThresholdInputTextCH2_TextChanged;
            thresholdInputUnitsCH2 = new TextBlock { Name = nameof(thresholdInputUnitsCH2) };
            rpmLabelCH2 = new TextBlock { Name = nameof(rpmLabelCH2), Text = "RPM" };
            rpmInputTextCH2 = new TextBox { Name = nameof(rpmInputTextCH2) };
            rpmInputTextCH2.PreviewTextInput += NumericInputPreview;
            rpmInputTextCH2.TextChanged += RPMInputTextCH2_TextChanged;
            rpmCH2 = new TextBlock { Name = nameof(rpmCH2) };
            iradioBtnCH2 = new RadioButton { Name = nameof(iradioBtnCH2) };
            iradioBtnCH2.Click += BtnImpactEnableCH2_Click;
            currentValuesLabelCH2 = new TextBlock { Name = nameof(currentValuesLabelCH2), Text = "Current Values" };
            currentThresholdLabelCH2 = new TextBlock { Name = nameof(currentThresholdLabelCH2), Text = "Current Threshold" };
            toolTipCurrentThresholdCH2 = new Image { Name = nameof(toolTipCurrentThresholdCH2) };
            currentThresholdCH2 = new TextBox { Name = nameof(currentThresholdCH2) };
            currentThresholdUnitsCH2 = new TextBlock { Name = nameof(currentThresholdUnitsCH2) };
            cycleTimeLabelCH2 = new TextBlock { Name = nameof(cycleTimeLabelCH2), Text = "Cycle Time" };
            toolTipImpactCycleTimeCH2 = new Image { Name = nameof(toolTipImpactCycleTimeCH2) };
            cycleTimeCH2 = new TextBox { Name = nameof(cycleTimeCH2) };
            cycleTimeUnitsCH2 = new TextBlock { Name = nameof(cycleTimeUnitsCH2) };
            resetTimeLabelCH2 = new TextBlock { Name = nameof(resetTimeLabelCH2), Text = "Reset Time" };
            toolTipImpactResetTimeCH2 = new Image { Name = nameof(toolTipImpactResetTimeCH2) };
            resetTimeCH2 = new TextBox { Name = nameof(resetTimeCH2) };
            resetTimeUnitsCH2 = new TextBlock { Name = nameof(resetTimeUnitsCH2) };
            btnImpactResetCH2 = new Button { Name = nameof(btnImpactResetCH2), Content = "Reset" };
            btnImpactResetCH2.Click += BtnImpactResetCH2_Click;
            btnImpactSendCH2 = new Button { Name = nameof(btnImpactSendCH2), Content = "Send" };
            btnImpactSendCH2.Click += BtnImpactSendCH2_Click;
            var impactGrid2 = new Grid();
            AddChildren(impactGrid2, toolTipImpactCH2, ImpactChannel2Label, actualThresholdLabelCH2, actualPkValueCH2,
                actualThresholdUnitsCH2, btnGetPkCH2, thresholdInputLabelCH2, thresholdInputTextCH2, thresholdInputUnitsCH2,
                rpmLabelCH2, rpmInputTextCH2, rpmCH2, iradioBtnCH2, currentValuesLabelCH2, currentThresholdLabelCH2,
                toolTipCurrentThresholdCH2, currentThresholdCH2, currentThresholdUnitsCH2, cycleTimeLabelCH2,
                toolTipImpactCycleTimeCH2, cycleTimeCH2, cycleTimeUnitsCH2, resetTimeLabelCH2, toolTipImpactResetTimeCH2,
                resetTimeCH2, resetTimeUnitsCH2, btnImpactResetCH2, btnImpactSendCH2);
            ImpactBorder2 = new Border { Name = nameof(ImpactBorder2), Child = impactGrid2 };

            ImpactProgressGrid = new Grid { Name = nameof(ImpactProgressGrid) };
            impactProgressBar = new ProgressBar { Name = nameof(impactProgressBar) };
            AddChildren(ImpactProgressGrid, impactProgressBar);

            AddChildren(impactPanel, ImpactBorder1, ImpactBorder2, ImpactProgressGrid);
            #endregion

            #region Rod balance
            rrTab = new TabItem { Name = nameof(rrTab), Header = "Reverse Rotation" };
            var rrPanel = new StackPanel();
            rrTab.Content = rrPanel;

            toolTipRR = new Image { Name = nameof(toolTipRR) };

            rrDirectionBox = new Grid { Name = nameof(rrDirectionBox) };
            rrDirectionText = new TextBlock { Name = nameof(rrDirectionText), Text = "Direction" };
            rrDirectionSelect = new ComboBox { Name = nameof(rrDirectionSelect), ItemsSource = new[] { "CW", "CCW" } };
            rrCWText = new TextBlock { Name = nameof(rrCWText) };
            rrCCWText = new TextBlock { Name = nameof(rrCCWText) };
            AddChildren(rrDirectionBox, rrDirectionText, rrDirectionSelect, rrCWText, rrCCWText);

            rrProbeAngleBox = new Grid { Name = nameof(rrProbeAngleBox) };
            rrProbeAngleText = new TextBlock { Name = nameof(rrProbeAngleText), Text = "Probe Angle" };
            rrProbeAngleSliderText = new TextBlock { Name = nameof(rrProbeAngleSliderText) };
            rrProbeAngleSlider = new Slider { Name = nameof(rrProbeAngleSlider) };
            rrProbeAngleTextNote = new TextBlock { Name = nameof(rrProbeAngleTextNote) };
            AddChildren(rrProbeAngleBox, rrProbeAngleText, rrProbeAngleSliderText, rrProbeAngleSlider, rrProbeAngleTextNote);

            rrButtonBox = new Grid { Name = nameof(rrButtonBox) };
            rrButtonText = new TextBlock { Name = nameof(rrButtonText) };
            btnEnableRR = new Button { Name = nameof(btnEnableRR), Content = rrButtonText };
            btnEnableRR.Click += BtnEnableRR_Click;
            rrEnabledText = new TextBlock { Name = nameof(rrEnabledText) };
            btnUpdateRR = new Button { Name = nameof(btnUpdateRR), Content = "Update" };
            btnUpdateRR.Click += BtnUpdateRR_Click;
            AddChildren(rrButtonBox, btnEnableRR, rrEnabledText, btnUpdateRR);

            AddChildren(rrPanel, toolTipRR, rrDirectionBox, rrProbeAngleBox, rrButtonBox);
            #endregion

            tabs.Items.Add(homeTab);
            tabs.Items.Add(switchTab);
            tabs.Items.Add(rodDropTab);
            tabs.Items.Add(advancedSettings);
            tabs.Items.Add(impactTab);
            tabs.Items.Add(rrTab);

            LblSIL = new TextBlock { Name = nameof(LblSIL) };
            txtDBVersion = new TextBlock { Name = nameof(txtDBVersion) };
            txtSWVersion = new TextBlock { Name = nameof(txtSWVersion) };

            AddChildren(mwBody, tabs, LblSIL, txtDBVersion, txtSWVersion);
            Content = new ScrollViewer { Content = mwBody, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Adds the given elements to a panel in order
        /// </summary>
        private static void AddChildren(Panel parent, params UIElement[] children)
        {
            // An empty params list adds nothing. An explicit null array throws
            // NullReferenceException here.
            foreach (UIElement child in children)
            {
                // A Grid gives each child a row of its own, in argument order.
                if (parent is Grid grid)
                {
                    // Auto height sizes each row to its child. For example, Channel1 gets nine
                    // rows, 0 to 8, one per text.
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // Count - 1 is the index of the row just added, so rows keep growing if the
                    // same grid is passed again. The attached row can be set before the child is
                    // added.
                    Grid.SetRow(child, grid.RowDefinitions.Count - 1);
                }
                // WPF throws InvalidOperationException if the child already has a logical parent,
                // so each element may be passed to AddChildren only once.
                parent.Children.Add(child);
            }
        }
    }
}
