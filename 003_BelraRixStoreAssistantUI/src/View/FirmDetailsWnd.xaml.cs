/*
 * A window whose constructor sets fixed, non-resizable, owner-centred chrome and fills its combo
 * boxes with days 1–31, twelve month texts and the letters A–Z. When the DataContext becomes a
 * FirmViewModel, its IsNewFirm flag decides whether the start-day, start-month and both series
 * combo boxes can be edited and whether the four warning labels show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for FirmDetailsWnd.xaml
    /// </summary>
    public partial class FirmDetailsWnd : Window
    {
        public FirmDetailsWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it fills the named combo boxes that
            // InitializeComponent creates.
            PreLoadingSettings();
        }
        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
            LoadFYComboBoxes();
            LoadBillSeriesComboBoxes();
            
        }
        private void LoadBillSeriesComboBoxes()
        {

            // Codes 65 to 90 convert to 'A' through 'Z', so each series combo box gets 26
            // single-letter string items.
            for (int i = 65; i <= 90; i++)
            {
                char c = Convert.ToChar(i);
                cmbRegularBSI.Items.Add(c.ToString());
                cmbHiddenBSI.Items.Add(c.ToString());
            }
        }

        private void mainWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast gives null for any other DataContext type, and then the controls keep
            // their current state.
            FirmViewModel fvm = DataContext as FirmViewModel;
            if (fvm != null)
            {
                // The return keeps DisableModeSpecificControls from undoing the enabling.
                if (fvm.IsNewFirm)
                {
                    EnableModeSpecificControls();
                    return;
                }
                DisableModeSpecificControls();
            }
        }
        private void EnableModeSpecificControls()
        {
            cmbFYStartDay.IsEnabled = true;
            cmbFYStartMonth.IsEnabled = true;
            cmbRegularBSI.IsEnabled = true;
            cmbHiddenBSI.IsEnabled = true;

            lblWarning1.Visibility = Visibility.Visible;
            lblWarning2.Visibility = Visibility.Visible;
            lblWarning3.Visibility = Visibility.Visible;
            lblWarning4.Visibility = Visibility.Visible;
            
        }
        private void DisableModeSpecificControls()
        {
            cmbFYStartDay.IsEnabled = false;
            cmbFYStartMonth.IsEnabled = false;
            cmbRegularBSI.IsEnabled = false;
            cmbHiddenBSI.IsEnabled = false;

            // Hidden, unlike Collapsed, keeps the labels' layout space, so the window layout does
            // not shift between modes.
            lblWarning1.Visibility = Visibility.Hidden;
            lblWarning2.Visibility = Visibility.Hidden;
            lblWarning3.Visibility = Visibility.Hidden;
            lblWarning4.Visibility = Visibility.Hidden;
        }
        private void LoadFYComboBoxes()
        {
            int dayNumber;
            for (dayNumber = 1; dayNumber <= 31; dayNumber++)
            {
                // Days are added as boxed ints, not strings, and every month offers 31 regardless
                // of its length.
                cmbFYStartDay.Items.Add(dayNumber);
            }

            string monthText = "";
            for (int i = 1; i <= 12; i++)
            {
                // Items are whatever GetMonthText returns for 1 to 12, in that order.
                monthText = GlobalUtilities.GetMonthText(i);
                cmbFYStartMonth.Items.Add(monthText);
            }
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        
    }
}
