using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for VendorFilterUC.xaml
    /// </summary>
    public partial class VendorFilterUC : UserControl
    {
        public VendorFilterUC()
        {
            // InitializeComponent must run first; cmbNameStringOptions exists only after it.
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            LoadNameStringSearchOptions();
        }

        /// <summary>
        /// The options are the texts VendorFilter matches on, so they are not translated.
        /// </summary>
        private void LoadNameStringSearchOptions()
        {
            this.cmbNameStringOptions.Items.Clear();
            this.cmbNameStringOptions.Items.Add("All");
            this.cmbNameStringOptions.Items.Add("Exactly matches with");
            this.cmbNameStringOptions.Items.Add("Starts with");
            this.cmbNameStringOptions.Items.Add("Contains");
            this.cmbNameStringOptions.Items.Add("Ends with");
            // Starts on "All", the filter's default.
            this.cmbNameStringOptions.SelectedIndex = 0;
        }
    }
}
