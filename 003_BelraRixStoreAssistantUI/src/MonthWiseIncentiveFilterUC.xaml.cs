/*
 * Code-behind that only builds the control from its XAML markup, adding no state or behaviour.
 */
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for MonthWiseIncentiveFilterUC.xaml
    /// </summary>
    public partial class MonthWiseIncentiveFilterUC : UserControl
    {
        public MonthWiseIncentiveFilterUC()
        {
            InitializeComponent();
        }
    }
}
