/*
 * Exposes an About model to a bound view. The four text properties read from and write to the
 * wrapped model, and each setter writes and raises a change notification only when the new value
 * differs from the stored one. The title comes from the string resources. The current firm and
 * user are read from the parent view model, which must be a MainWndViewModel for those getters to
 * succeed.
 */
using System;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class AboutViewModel : WorkspaceViewModel
    {
        private RelayCommand _saveCommand;

        /// <summary>
        /// The About instance is kept as given, so edits made here change that same object for
        /// every other holder of it; a null argument is rejected at once.
        /// </summary>
        public AboutViewModel(ref About about)
        {
            if (about == null)
            {
                throw new ArgumentNullException("About");
            }
            _about = about;
        }

        public string TitleName
        {
            get
            {
                return StringResource.AboutTitle;
            }
        }

        public string ApplicationName
        {
            get
            {
                return _about.ApplicationName;
            }
            set
            {
                // Returning early on an equal value leaves the model unwritten and sends bindings
                // no notification when nothing changed.
                if (value == _about.ApplicationName)
                {
                    return;
                }
                _about.ApplicationName = value;
                OnPropertyChanged("ApplicationName");
            }
        }

        public string ApplicationVersion
        {
            get
            {
                return _about.ApplicationVersion;
            }
            set
            {
                if (value == _about.ApplicationVersion)
                {
                    return;
                }
                _about.ApplicationVersion = value;
                OnPropertyChanged("ApplicationVersion");
            }
        }

        public string Copyright
        {
            get
            {
                return _about.Copyright;
            }
            set
            {
                if (value == _about.Copyright)
                {
                    return;
                }
                _about.Copyright = value;
                OnPropertyChanged("Copyright");
            }
        }

        public string LicenseDetails
        {
            get
            {
                // The model member is spelled LIcenseDetails, while the notification uses
                // LicenseDetails, the name bindings listen for.
                return _about.LIcenseDetails;
            }
            set
            {
                if (value == _about.LIcenseDetails)
                {
                    return;
                }
                _about.LIcenseDetails = value;
                OnPropertyChanged("LicenseDetails");
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // The parent is matched by its simple runtime type name, not its full name. Any
                // other parent type makes this getter, and CurrentUser, throw
                // ArgumentNullException.
                switch (ParentViewModel.GetType().Name)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                    
                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        public User CurrentUser
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;

                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        private About _about;
    }
}
