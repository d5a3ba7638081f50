/*
 * User control that builds its XAML content and then runs a setup step whose body is empty.
 */
using System.Windows;
using BelraRix.StoreAssistant.Core.ViewModel;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for MonthWiseSalesFilterUC.xaml
    /// </summary>
    public partial class MonthWiseSalesFilterUC : UserControl
    {
        #region Public Constructors and Destructors

        public MonthWiseSalesFilterUC()
        {
            InitializeComponent();

            PreLoadingSettings();
        }

        #endregion

        #region Private Methods

        private void PreLoadingSettings()
        {

        }

        /// <summary>
        /// Casts the DataContext to VendorFilterViewModel and gives null when the DataContext is
        /// unset or of another type.
        /// </summary>
        private VendorFilterViewModel ViewModel()
        {
            return this.DataContext as VendorFilterViewModel;
        }
       
        #endregion

       
    }
}
