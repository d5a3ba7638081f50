using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the vendor details dialog. It adds a new vendor of the current firm or
    /// updates an existing one.
    /// </summary>
    public class VendorViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Vendor _vendor;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's vendor itself; a new vendor comes with its firm already
        /// set.
        /// </summary>
        public VendorViewModel(ref Vendor vendor, RepositoryManager repositoryManager)
        {
            if (vendor == null)
            {
                throw new ArgumentNullException("vendor");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _vendor = vendor;
            _repositoryManager = repositoryManager;
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }

        #endregion

        #region Common Properties

        public override string TitleName
        {
            get
            {
                return StringResource.VendorDetailsTitle;
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Only the vendor list opens this dialog; any other parent throws, and a null
                // ParentViewModel throws before the switch.
                switch (ParentViewModel.GetType().Name)
                {
                    case "VendorListViewModel":
                        return ((VendorListViewModel)ParentViewModel).CurrentFirm;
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
                    case "VendorListViewModel":
                        return ((VendorListViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        #endregion

        #region Specific Properties

        /// <summary>
        /// True until the vendor is stored: a stored vendor has an id.
        /// </summary>
        public bool IsNewVendor
        {
            get
            {
                return _vendor.VendorId == 0;
            }
        }

        public string VendorName
        {
            get
            {
                return _vendor.VendorName;
            }
            set
            {
                if (value == _vendor.VendorName)
                {
                    return;
                }
                _vendor.VendorName = value;
                OnPropertyChanged("VendorName");
            }
        }

        public string ShortName
        {
            get
            {
                return _vendor.ShortName;
            }
            set
            {
                if (value == _vendor.ShortName)
                {
                    return;
                }
                _vendor.ShortName = value;
                OnPropertyChanged("ShortName");
            }
        }

        public string VendorAddress
        {
            get
            {
                return _vendor.VendorAddress;
            }
            set
            {
                if (value == _vendor.VendorAddress)
                {
                    return;
                }
                _vendor.VendorAddress = value;
                OnPropertyChanged("VendorAddress");
            }
        }

        public string VendorPhone
        {
            get
            {
                return _vendor.VendorPhone;
            }
            set
            {
                if (value == _vendor.VendorPhone)
                {
                    return;
                }
                _vendor.VendorPhone = value;
                OnPropertyChanged("VendorPhone");
            }
        }

        /// <summary>
        /// Null until the vendor is stored; the timestamps of an unsaved vendor are not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewVendor)
                {
                    return null;
                }
                return _vendor.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewVendor)
                {
                    return null;
                }
                return _vendor.EditionDateTime;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the vendor and adds or updates it. The dialog closes only when the repository
        /// stored it; the repository reports its own failures, and validation errors are shown
        /// here, both leaving the dialog open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_vendor.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VendorViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewVendor)
            {
                isSaved = _repositoryManager.VendorRepository.AddVendor(ref _vendor);
            }
            else
            {
                isSaved = _repositoryManager.VendorRepository.UpdateVendor(_vendor);
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// A new vendor that was not saved is taken off the firm it was given, so the firm's vendors
        /// hold only stored ones.
        /// </summary>
        protected override void OnDispose()
        {
            if (IsNewVendor)
            {
                _vendor.Firm = null;
            }
        }

        #endregion
    }
}
