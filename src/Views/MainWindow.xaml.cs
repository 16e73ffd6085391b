/*
 * Drives the main WPF window of the signal conditioner. The constructor loads the full-scale-range
 * and filter-range tables from the database into static lists. It then puts the UI into a
 * disconnected starting state: it disables buttons, hides the channel, progress and status
 * sections, and greys out the tuning controls. Once the native window handle exists,
 * OnSourceInitialized hooks WndProc so that Windows device-change messages toggle the Connect
 * button as devices arrive or are removed. ConnectedStatus maps a status string onto the status
 * text and indicator colour, and SimulationMode overrides both paths so Connect stays disabled.
 * ShowMessageBox lets any thread raise a dialog owned by this window.
 */
using _5580_Signal_Conditioner.DB;
using _5580_Signal_Conditioner.Utils;
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.FS;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using static _5580_Signal_Conditioner.Utils.Dels;
using System.ComponentModel;


namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public bool SimulationMode { get; set; }
        public string ChangeConfigUserPassword { set; get; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for bindings that use this window as DataContext; the
        /// null-conditional call does nothing when no listener has subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int IsConnected { set; get; } = 1;

        private bool SimulatedCH2AccessEnabled = false;
        private bool _impactSet = false;
        private bool _configDone = false;
        private bool _relaySet = false;

        public static VersionManager VM;

        /// <summary>
        /// These fields cache the shared Dels helpers, so one call applies a single value to many
        /// controls, as in setUIVisibility(Visibility.Hidden, relayProgressBar, Channel2, ...).
        /// </summary>
        private readonly TextBlockTextSetterDel setTextBlockText = Dels.setTextBlockText;
        private readonly TextBoxTextSetterDel setTextBoxText = Dels.setTextBoxText;
        private readonly UIVisSetterDel setUIVisibility = Dels.UIVisSetter;
        private readonly UIForegroundAndBackgroundColorSetterDel setUIForeground = Dels.setUIForeground;
        private readonly UIForegroundAndBackgroundColorSetterDel setUIBackground = Dels.setUIBackground;
        private readonly TextBlockForegroundColorSetterDel setTextBlockForeground = Dels.setTextBlockForeground;
        private readonly UIEnabledSetterDel setUIEnabledStatus = Dels.setUIEnabledStatus;
        private readonly ButtonCheckSetterDel setCheckboxCheckStatus = Dels.setCheckboxCheckStatus;
        private readonly ButtonCheckSetterDel setRadioButtonCheckStatus = Dels.setRadioButtonCheckStatus;


        /// <summary>
        /// Win32 codes: 537 is 0x0219, WM_DEVICECHANGE. The two values below are the wParam codes
        /// 0x8000 (DBT_DEVICEARRIVAL) and 0x8004 (DBT_DEVICEREMOVECOMPLETE), which WndProc compares
        /// against.
        /// </summary>
        private const int WM_DEVICECHANGE = 537;
        private const int WM_DEVICEARRIVAL = 32768;
        private const int WM_DEVICEREMOVECOMPLETE = 32772;

        private const string _CH1 = "ch1";
        private const string _CH2 = "ch2";

        private static bool InfoInProgress = false;

        private _5580_Signal_Conditioner.Unit.Settings DataSettings;

        public int IsTunning { set; get; } = 1;

        private readonly Commands UnitCommands = new Commands();

        private readonly DBConnection DBConnection = new DBConnection();

        private readonly UnitConfig CH1Factory = new UnitConfig(_CH1, "str1", _CH1, "pwon", "a");
        private readonly UnitConfig CH2Factory = new UnitConfig(_CH2, "str2", _CH2, "off", "b");


        private readonly List<string> Direction4_20 = new List<string>();
        private readonly List<string> Direction4_20CH2 = new List<string>();

        private bool directionShowMsgCh1 = false;
        private bool directionShowMsgCh2 = false;

        bool BtnImpactEnableCH2 = false;
        bool BtnImpactEnableCH2IsChecked = false;

        bool BtnImpactEnableCH1 = false;
        bool BtnImpactEnableCH1IsChecked = false;

        /// <summary>
        /// The constructor reads the range tables through this DB instance, not through the
        /// DBConnection field declared above.
        /// </summary>
        private readonly DBConnection DB = new DBConnection();

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = this;

            // Both lists are static, so every new MainWindow reloads them and replaces them for
            // all instances.
            FSRList = DB.GetFSRData();
            FilterRangeList = DB.GetFilterRangeData();

            DisableButtons();

            RelayDefaultScreen();
            Ch1AlertInputsEnabled(false);
            Ch2AlertInputsEnabled(false);
            NotOkRelaySensor(false);

            // The COM port scan must run before the signalCOMPort check below, which decides
            // whether Connect starts enabled.
            ConnectPort.COMPortInfo.GetCOMPortsInfo();

            btnConnectText.Text = "Connect";

            // With no signal COM port found, Connect starts disabled and grey; a later
            // device-arrival message in WndProc re-enables it.
            if (ConnectPort.signalCOMPort == null)
            {
                btnConnect.IsEnabled = false;
                btnConnect.Foreground = Brushes.Gray;
            }

            setUIVisibility(
                    System.Windows.Visibility.Hidden,
                    relayProgressBar, Channel2, Channel1HeaderHome, Channel2HeaderHome, BtnTunningConnect,
                    statusGrid);

            ProgressGrid.Visibility = System.Windows.Visibility.Hidden;
            ImpactDisableInfoCH1();
            ImpactDisableInfoCH2();

            txtSWVersion.Text = "Version: " + FS.Common.SoftwareVersion;


            SetGUITabVisibility(false);


            //Tunning
            setUIEnabledStatus(false, iradioBtnCH1, iradioBtnCH2, BtnTunningConnect, BtnStartTunning);
            setUIForeground(Brushes.Gray, iradioBtnCH1, iradioBtnCH2);

            checkBoxUnits.IsChecked = false;
            AdvancedSettingsTab();
            RodDropClearAllChannels();

            EnableReverseRotationTab(false);
            DisableTunning();
            HideTunningSection(true);
        }

        /// <summary>
        /// On the UI thread the dialog is shown directly. From other threads, Dispatcher.Invoke
        /// marshals the call synchronously, so the caller blocks until the user closes the dialog.
        /// </summary>
        public static void ShowMessageBox(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            if (owner.Dispatcher.CheckAccess())
            {
                MessageBox.Show(owner, message, title, button, image);
            }
            else
            {
                owner.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(owner, message, title, button, image);
                });
            }
        }

        /// <summary>
        /// The hook is added here rather than in the constructor because the window's HwndSource
        /// only exists once the source is initialized. Before that, FromVisual would give no handle
        /// to hook.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Filters window messages for device changes only. It returns IntPtr.Zero and never sets
        /// handled, so every message still gets default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                switch ((int)wParam)
                {
                    case WM_DEVICEARRIVAL:
                        btnConnect.IsEnabled = true;
                        btnConnect.Foreground = Brushes.Black;
                        // Simulation mode undoes the enable just applied, keeping Connect grey and
                        // disabled even when hardware appears.
                        if (SimulationMode)
                        {
                            btnConnect.Foreground = Brushes.Gray;
                            btnConnect.IsEnabled = false;
                        }
                        break;
                    case WM_DEVICEREMOVECOMPLETE:
                        // Any device removal reported this way resets the status to Not Connected
                        // and calls RemoveFromComPortList. wParam is the only thing checked, so
                        // this happens whether or not the removed device was the signal port.
                        btnConnect.IsEnabled = false;
                        btnConnect.Foreground = Brushes.Gray;
                        ConnectedStatus("Not Connected");
                        ConnectPort.RemoveFromComPortList();
                        // In simulation mode, the red Not Connected state set just above is
                        // immediately replaced with green "Simulation Mode".
                        if (SimulationMode)
                        {
                            txtConnectionStatus.Text = "Simulation Mode";
                            EllipseIndicator.Fill = UISetter.SetColor(UISetter.UIColors.GREEN);
                        }
                        break;
                }
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Only the exact strings "Connected" (green) and "Not Connected" (red) change the UI; any
        /// other value leaves the text and indicator as they were.
        /// </summary>
        private void ConnectedStatus(string status)
        {
            switch (status)
            {
                case "Connected":
                    txtConnectionStatus.Text = status;
                    EllipseIndicator.Fill = UISetter.SetColor(UISetter.UIColors.GREEN);
                    break;
                case "Not Connected":
                    txtConnectionStatus.Text = status;
                    EllipseIndicator.Fill = UISetter.SetColor(UISetter.UIColors.RED);
                    break;
            }
        }

        #region Timer
        private static System.Timers.Timer aTimer;
        #endregion

        #region filter and full scale range lists
        /// <summary>
        /// Both lists are filled once per window construction from the database and shared by all
        /// code in the class.
        /// </summary>
        private static IList<Signal_FilterRange> FilterRangeList;
        private static IList<Signal_FullScaleRange> FSRList;

        #endregion

    }
}
