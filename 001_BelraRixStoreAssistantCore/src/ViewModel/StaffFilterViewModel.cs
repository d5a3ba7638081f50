using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    #region StaffFilterViewModel

    /// <summary>
    /// This class represents the filter to be used for filtering the staffs,
    /// either by name or by code.
    /// </summary>
    public class StaffFilterViewModel : WorkspaceViewModel
    {
        #region Private Members

        /// <summary>
        /// Contains the create command.
        /// </summary>
        private RelayCommand _createCommand;

        /// <summary>
        /// Contains the staff filter.
        /// </summary>
        private StaffFilter _staffFilter;

        #endregion //Private Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the StaffFilterViewModel class.
        /// </summary>
        public StaffFilterViewModel(ref StaffFilter staffFilter)
        {
            if (staffFilter == null)
                throw new ArgumentNullException("staffFilter");
            _staffFilter = staffFilter;
        }

        #endregion //Constructors

        #region Public Members

        /// <summary>
        /// Gets the title of the staff filter.
        /// </summary>
        public override string TitleName
        {
            get
            {
                return StringResource.StaffFilterTitle;
            }
        }

        /// <summary>
        /// Gets or sets the staff name.
        /// </summary>
        public string StaffName
        {
            get
            {
                return _staffFilter.StaffName;
            }
            set
            {
                if (value == _staffFilter.StaffName)
                    return;
                _staffFilter.StaffName = value;
                OnPropertyChanged("StaffName");
            }
        }

        /// <summary>
        /// Gets or sets the staff name search option.
        /// </summary>
        public string StaffNameSearchOption
        {
            get
            {
                return _staffFilter.StaffNameSearchOption;
            }
            set
            {
                if (value == _staffFilter.StaffNameSearchOption)
                    return;
                _staffFilter.StaffNameSearchOption = value;
                OnPropertyChanged("StaffNameSearchOption");
                OnPropertyChanged("CanSearchOnStaffName");
            }
        }

        /// <summary>
        /// Gets or sets the staff code as typed.
        /// </summary>
        public string StaffCodeText
        {
            get
            {
                return _staffFilter.StaffCodeText;
            }
            set
            {
                if (value == _staffFilter.StaffCodeText)
                    return;
                _staffFilter.StaffCodeText = value;
                OnPropertyChanged("StaffCodeText");
            }
        }

        /// <summary>
        /// Gets or sets whether the staffs are searched by name.
        /// </summary>
        public bool IsNameSearchMode
        {
            get
            {
                return _staffFilter.StaffSearchMode == StaffFilter.SearchMode.Name;
            }
            set
            {
                // Only true acts, so this flag and IsCodeSearchMode behave like a radio pair.
                if (value)
                {
                    _staffFilter.StaffSearchMode = StaffFilter.SearchMode.Name;
                    this.OnSearchModeChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the staffs are searched by code.
        /// </summary>
        public bool IsCodeSearchMode
        {
            get
            {
                return _staffFilter.StaffSearchMode == StaffFilter.SearchMode.Code;
            }
            set
            {
                if (value)
                {
                    _staffFilter.StaffSearchMode = StaffFilter.SearchMode.Code;
                    this.OnSearchModeChanged();
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the staff name is searched on.
        /// It is not with the "All" option or while searching by code.
        /// </summary>
        public bool CanSearchOnStaffName
        {
            get
            {
                return this.IsNameSearchMode && !_staffFilter.StaffNameSearchOption.Equals("All");
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the staff code is searched on.
        /// </summary>
        public bool CanSearchOnStaffCode
        {
            get
            {
                return this.IsCodeSearchMode;
            }
        }

        /// <summary>
        /// Gets a command to create the filtered staff list.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                if (_createCommand == null)
                    _createCommand = new RelayCommand((param) => this.Create());
                return _createCommand;
            }
        }

        /// <summary>
        /// Sets the default state of this model from its filter.
        /// </summary>
        public void SetDefaultValues()
        {
            OnPropertyChanged("StaffName");
            OnPropertyChanged("StaffNameSearchOption");
            OnPropertyChanged("StaffCodeText");
            this.OnSearchModeChanged();
        }

        #endregion //Public Members

        #region Non - Public Members

        /// <summary>
        /// Raises the change of every property that depends on the search mode.
        /// </summary>
        private void OnSearchModeChanged()
        {
            OnPropertyChanged("IsNameSearchMode");
            OnPropertyChanged("IsCodeSearchMode");
            OnPropertyChanged("CanSearchOnStaffName");
            OnPropertyChanged("CanSearchOnStaffCode");
        }

        /// <summary>
        /// This function will close the dialog and apply the filter to the staffs.
        /// </summary>
        private void Create()
        {
            List<string> errors = new List<string>();
            if (_staffFilter.IsValid(ref errors))
            {
                base.CloseCommand.Execute(null);
                ((StaffListViewModel)this.ParentViewModel).ApplyFilter();
            }
            else
            {
                string error = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_StaffFilterViewModel_CannotCreate, StringResource.Error_Errors, error, StringResource.Close);
            }
        }

        #endregion //Non - Public Members
    }

    #endregion //StaffFilterViewModel
}
