using System;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Properties;
using License = BelraRix.StoreAssistant.Core.Model.License;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model for the licence window: shows the details of the licence it is given and
    /// installs a licence file through the main window's view model.
    /// </summary>
    public class LicenseViewModel : WorkspaceViewModel
    {
        private RelayCommand _installLicenseCommand;

        /// <summary>
        /// Only the licence's reference is kept; a null licence is rejected. The repository
        /// manager is not needed here, since installing goes through the main window's view model.
        /// </summary>
        public LicenseViewModel(ref License license, RepositoryManager repositoryManager)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _license = license;
        }

        public override string TitleName
        {
            get
            {
                return StringResource.LicenseTitle;
            }
        }

        public string Id
        {
            get
            {
                return _license.Id;
            }
        }

        public string Key
        {
            get
            {
                return _license.Key;
            }
        }

        public string Name
        {
            get
            {
                return _license.Name;
            }
        }

        public string Phone
        {
            get
            {
                return _license.Phone;
            }
        }

        public string Address
        {
            get
            {
                return _license.Address;
            }
        }

        public string UsersText
        {
            get
            {
                return _license.UsersText;
            }
        }

        public string Email
        {
            get
            {
                return _license.Email;
            }
        }

        public ICommand InstallLicenseCommand
        {
            get
            {
                if (_installLicenseCommand == null)
                {
                    _installLicenseCommand = new RelayCommand(param => this.InstallLicense());
                }
                return _installLicenseCommand;
            }
        }

        /// <summary>
        /// The main window's view model copies the chosen file and reports whether it is genuine;
        /// the window closes only when a genuine licence is installed.
        /// </summary>
        public void InstallLicense()
        {
            ((MainWndViewModel)ParentViewModel).InstallLicenseCommand.Execute(null);
            if (((MainWndViewModel)ParentViewModel).IsGenuine())
            {
                CloseCommand.Execute(null);
            }
        }

        private License _license;
    }
}
