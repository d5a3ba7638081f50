/*
 * A WPF user control that loads its XAML on construction, then fills the name-search combo box
 * with five fixed match options and selects the first. The view model is not stored; it is read
 * from the DataContext each time it is needed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for FirmFilterUC.xaml
    /// </summary>
    public partial class FirmFilterUC : UserControl
    {
        #region Constructor And Delegate.
        public FirmFilterUC()
        {
            InitializeComponent();            
            // Must follow InitializeComponent, because cmbNameStringOptions is created by the XAML
            // load and would still be null before it.
            PreLoadingSettings();
        }          
        #endregion

        #region Events.

        private void PreLoadingSettings()
        {
            LoadNameStringSearchOptions();
        }

        #endregion

        #region Helper Methods.

        private FirmFilterViewModel ViewModel()
        {
            // The as cast returns null when the DataContext is unset or of another type, so
            // callers must check the result before using it.
            return (this.DataContext as FirmFilterViewModel);
        }
        #endregion

        #region DataContextChanged EventHandler
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }
        }
        #endregion      

        #region Refreshing Data Comp
        private void LoadNameStringSearchOptions()
        {
            // Clearing first keeps the list at exactly five entries if this method runs again.
            cmbNameStringOptions.Items.Clear();           
            cmbNameStringOptions.Items.Add("All");
            cmbNameStringOptions.Items.Add("Exactly matches with");
            cmbNameStringOptions.Items.Add("Starts with");
            cmbNameStringOptions.Items.Add("Contains");
            cmbNameStringOptions.Items.Add("Ends with");
            // Index 0 is the All entry, so All is the initial selection.
            cmbNameStringOptions.SelectedIndex = 0;
           

        }
        #endregion


        public void SetFocus(bool focus)
        {
        }
    }
}
