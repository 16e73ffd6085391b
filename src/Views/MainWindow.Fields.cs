/*
 * Declares the static state that the other parts of the MainWindow partial class share. It covers
 * the serial port, one NormevexUnit per channel, per-channel configuration and factory
 * dictionaries, unlock and setup flags, and model-number strings. All of it is static, so it is
 * shared by every MainWindow instance and lasts for the whole run of the application.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using _5580_Signal_Conditioner.Unit;
using _5580_Signal_Conditioner.Utils;

namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        #region Variables --------------------------

        // Declare port as encapsulating class and conclude portError.
        private static bool portError = false;
        /// <summary>
        /// Starts as a new SerialPort with default settings, so it is not null before a port is
        /// assigned.
        /// </summary>
        private static SerialPort SerialPort { get; set; } = new SerialPort();
        /// <summary>
        /// Both channel units are built during static initialization of MainWindow, in this file's
        /// textual order, before any instance is constructed.
        /// </summary>
        private static NormevexUnit SignalConditionerCH1 = new NormevexUnit(_CH1);
        private static NormevexUnit SignalConditionerCH2 = new NormevexUnit(_CH2);

        public static string DirectionSelectedCH1 { get; set; } = null;
        public static string DirectionSelectedCH2 { get; set; } = null;

        public static bool ConfiguringImpact { get; set; } = false;

        public static int DualSensorConfig { get; set; } = 0;

        public static int PeakValue { get; set; } = -1;

        /// <summary>
        /// These start empty rather than null, so Count and ContainsKey work before they are
        /// filled, while indexing a missing key still throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> ConfigDictCH1 = new Dictionary<string, string>();
        public static Dictionary<string, string> ConfigDictCH2 = new Dictionary<string, string>();
        public static Dictionary<string, string> FactDictCH1 = new Dictionary<string, string>();
        public static Dictionary<string, string> FactDictCH2 = new Dictionary<string, string>();
        
        private static bool Unlocked = false;
        private static bool NormevexPassUnlocked = false;
        private static bool Channel2Unlocked = false;
        private static bool FIR_Programmed = false;
        private static string ConfigurationStatus = "";
        private static bool ConditionerReady = false;

        public static bool FirmwareSet { get; set; } = false;
        public static bool SerialNumberSet { get; set; } = false;
        private static bool modelCh1FactorySet = false;
        private static bool modelCh2FactorySet = false;
        public static bool MetricUnitsSet { get; set; } = false;
        /// <summary>
        /// Set by SetTimer when a wait starts and cleared by OnTimedEvent when it times out.
        /// </summary>
        private static bool WaitFlag = true;
        private static string MCU_Reset_PWRD = "";
        private static bool MCU_Reset_Error = false;
        private static bool FW_Configuration_Mode = false;
        private static string completeLine = null;

        public static bool RestoreFactoryMode = false;
        #endregion

        /// <summary>
        /// Model-number strings start null, so code that reads them must handle null until they are
        /// set.
        /// </summary>
        public static string ModelNoCH1 { get; set; } = null;
        public static string ModelNoCH2 { get; set; } = null;

        public static string Modelno5580Ch1 { get; set; } = null;
        public static string Modelno5580Ch2 { get; set; } = null;
        public static string CH1Scalen2 { get; set; } = null;
        public static string CH2Scalen2 { get; set; } = null;
        public static bool GetInfoData { get; set; } = true;
    }
}
