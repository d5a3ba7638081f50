/*
 * User control for filtering staff records. Its constructor builds the XAML-defined controls and
 * then fills the name-match combo box with five modes, leaving "All" selected. ViewModel() reads
 * the StaffFilterViewModel from DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.UI.View;


namespace BelraRix.StoreAssistant.UI
{
    public partial class StaffFilterUC : UserControl
    {
        public StaffFilterUC()
        {
            InitializeComponent();
            // This has to run after InitializeComponent, because cmbNameStringOptions is created
            // there and is still null before that call.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
                 LoadNameStringSearchOptions();
        }

        StaffFilterViewModel ViewModel()
        {
            // The "as" cast returns null when DataContext is unset or holds another type, so
            // callers get null rather than an exception.
            return this.DataContext as StaffFilterViewModel;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = e.NewValue as StaffFilterViewModel;
        }

        private void LoadNameStringSearchOptions()
        {
            // Clearing first keeps a repeated call from adding the five entries twice.
            this.cmbNameStringOptions.Items.Clear();
            this.cmbNameStringOptions.Items.Add("All");
            this.cmbNameStringOptions.Items.Add("Exactly matches with");
            this.cmbNameStringOptions.Items.Add("Starts with");
            this.cmbNameStringOptions.Items.Add("Contains");
            this.cmbNameStringOptions.Items.Add("Ends with");
            // Index 0 is "All", so the control starts with no name restriction chosen.
            this.cmbNameStringOptions.SelectedIndex = 0;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {

        }

        private void rbName_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void rbCode_Checked(object sender, RoutedEventArgs e)
        {

        }



        
    }
}
