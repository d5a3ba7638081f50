#region <<USING DIRECTIVES>>

using System.CodeDom.Compiler;

#endregion
namespace BelraRix.StoreAssistant.UI.View
{
    #region <<USING DIRECTIVES>>

    using System.Windows;
    using Control;

    #endregion  

    /// <summary>
    /// class defines the staff details window
    /// </summary>
    [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class StaffDetailsWnd : Window
    {
        public StaffDetailsWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        /// <summary>
        /// method loads the default settings when the screen is loaded
        /// </summary>
        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }       
    }
}
