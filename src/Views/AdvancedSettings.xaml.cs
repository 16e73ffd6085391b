/*
 * Login dialog for sales-only advanced settings. The entered text is compared with two stored
 * passwords. On a match, SalesEnteredPassword is set and the window closes. The caller reads that
 * property after the dialog returns to decide whether to allow access.
 */
using System.Windows;

namespace _5580_Signal_Conditioner.Views
{
    public partial class AdvancedSettings : Window
    {
        public bool SalesEnteredPassword { get; set; }
        private readonly string SalesOnlyLogIn1 = "<SALES_LOGIN_1>";
        private readonly string SalesOnlyLogIn2 = "<SALES_LOGIN_2>";

        public AdvancedSettings()
        {
            InitializeComponent();
        }
 
        /// <summary>
        /// Sales password Enter
        /// </summary>
        private void SalesPasswordEnterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Empty input is rejected before any comparison and leaves the dialog open.
            if (salesPassword.Text == "")
            {
                MessageBox.Show("Input a scale value, then Set Scale", "SA6350 Scale Tunning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            try
            {
                // The comparison is exact and case-sensitive, and either stored password grants
                // access.
                if (salesPassword.Text == SalesOnlyLogIn1 ||
                    salesPassword.Text == SalesOnlyLogIn2)
                {
                    SalesEnteredPassword = true;
                    Close();
                }
                else
                {
                    MessageBox.Show("Login password Not Recognized\n\nPlease check that all inputs are correct", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch
            {
                MessageBox.Show("Login password Error:\n\nPlease check that all inputs are correct", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Sales password Cancel
        /// </summary>
        private void SalesPasswordCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel clears SalesLoginText, which is a separate control from the salesPassword
            // box, and explicitly reports no access.
            SalesLoginText.Text = "";
            SalesEnteredPassword = false;
            Close();
        }
    }
}
