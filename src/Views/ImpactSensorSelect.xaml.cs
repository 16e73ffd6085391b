/*
 * Lets the user pick one of four impact sensors, each stored as a four-character code, in a dialog
 * shown modally. The caller checks the dialog result and then reads GetSensorSelection. OK closes
 * with a true result, and any other close yields false.
 */
using System.ComponentModel;
using System.Windows;

namespace _5580_Signal_Conditioner.Views
{
    public partial class ImpactSensorSelect
    {
        /// <summary>
        /// Stays empty until a sensor is checked, and Cancel empties it again.
        /// </summary>
        private string sensorSelection = "";

        public ImpactSensorSelect()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine(sensorSelection);
            // Setting DialogResult on a window opened with ShowDialog also closes it.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            sensorSelection = "";
            Close();
        }

        /// <summary>
        /// Any close other than OK gives a false result; OK keeps its true result.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult != true)
                DialogResult = false;
        }

        private void ImpactSens1_Checked(object sender, RoutedEventArgs e) => sensorSelection = "001I";

        private void ImpactSens2_Checked(object sender, RoutedEventArgs e) => sensorSelection = "002I";

        private void ImpactSens3_Checked(object sender, RoutedEventArgs e) => sensorSelection = "003I";

        private void ImpactSens4_Checked(object sender, RoutedEventArgs e) => sensorSelection = "004I";

        public string GetSensorSelection() => sensorSelection;
    }
}
