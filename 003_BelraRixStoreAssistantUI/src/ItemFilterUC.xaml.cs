/*
 * Fills two combo boxes with the same five text-match choices and selects "All" in each when the
 * control is built. InitializeComponent must run before this, so that both combo boxes exist when
 * they are filled.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI
{
    public partial class ItemFilterUC
    {
        public ItemFilterUC()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            LoadNameStringSearchOptions();
            LoadShortCodeStringSearchOptions();
        }

        private void LoadNameStringSearchOptions()
        {
            // Clearing first means a repeat call refills the list instead of adding a second set
            // of five entries.
            cmbNameStringOptions.Items.Clear();
            cmbNameStringOptions.Items.Add("All");
            cmbNameStringOptions.Items.Add("Exactly matches with");
            cmbNameStringOptions.Items.Add("Starts with");
            cmbNameStringOptions.Items.Add("Contains");
            cmbNameStringOptions.Items.Add("Ends with");

            // Index 0 is "All", so both filters start out not narrowing by name.
            cmbNameStringOptions.SelectedIndex = 0;
        }

        private void LoadShortCodeStringSearchOptions()
        {
            cmbShortCodeStringOptions.Items.Clear();
            cmbShortCodeStringOptions.Items.Add("All");
            cmbShortCodeStringOptions.Items.Add("Exactly matches with");
            cmbShortCodeStringOptions.Items.Add("Starts with");
            cmbShortCodeStringOptions.Items.Add("Contains");
            cmbShortCodeStringOptions.Items.Add("Ends with");

            // Index 0 is "All" here too, matching the name filter's default.
            cmbShortCodeStringOptions.SelectedIndex = 0;
        }
    }
}
