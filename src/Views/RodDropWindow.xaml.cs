/*
 * A dialog window whose OK button closes it and whose checkbox handlers keep DoNotShow matching
 * the box's checked state, for the caller to read.
 */
using System.Windows;

namespace _5580_Signal_Conditioner.Views
{
    /// <summary>
    /// Logic of RodDropWindow
    /// </summary>
    public partial class RodDropWindow : Window
    {
        /// <summary>
        /// Defaults to false, and the checkbox handlers below set it.
        /// </summary>
        public bool DoNotShow { get; set; }

        public RodDropWindow()
        {
            InitializeComponent();
        }

        private void RodDropOKBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RDDoNotShow_Checked(object sender, RoutedEventArgs e)
        {
            DoNotShow = true;
        }

        private void RDDoNotShow_Unchecked(object sender, RoutedEventArgs e)
        {
            DoNotShow = false;
        }
    }
}
