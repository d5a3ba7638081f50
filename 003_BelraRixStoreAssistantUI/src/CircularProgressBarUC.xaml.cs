using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for CircularProgressBarUC.xaml: a spinner that turns for as long as it is
    /// shown, for work whose length is not known.
    /// </summary>
    public partial class CircularProgressBarUC : UserControl
    {
        public CircularProgressBarUC()
        {
            InitializeComponent();
        }
    }
}
