using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    #region FirmFilterViewModel

    /// <summary>
    /// This class represents the filter to be used for filtering the firms.
    /// </summary>
    public class FirmFilterViewModel : WorkspaceViewModel
    {
        #region Private Members

        /// <summary>
        /// Contains the create command.
        /// </summary>
        private RelayCommand _createCommand;

        /// <summary>
        /// Contains the firm filter.
        /// </summary>
        private FirmFilter _firmFilter;

        #endregion //Private Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FirmFilterViewModel class.
        /// </summary>
        public FirmFilterViewModel(ref FirmFilter firmFilter)
        {
            if (firmFilter == null)
                throw new ArgumentNullException("firmFilter");
            _firmFilter = firmFilter;
        }

        #endregion //Constructors

        #region Public Members

        /// <summary>
        /// Gets the title of the firm filter.
        /// </summary>
        public override string TitleName
        {
            get
            {
                return StringResource.FirmFilterTitle;
            }
        }

        /// <summary>
        /// Gets or sets the firm name.
        /// </summary>
        public string FirmName
        {
            get
            {
                return _firmFilter.FirmName;
            }
            set
            {
                if (value == _firmFilter.FirmName)
                    return;
                _firmFilter.FirmName = value;
                OnPropertyChanged("FirmName");
            }
        }

        /// <summary>
        /// Gets or sets the firm name search option.
        /// </summary>
        public string FirmNameSearchOption
        {
            get
            {
                return _firmFilter.FirmNameSearchOption;
            }
            set
            {
                if (value == _firmFilter.FirmNameSearchOption)
                    return;
                _firmFilter.FirmNameSearchOption = value;
                OnPropertyChanged("FirmNameSearchOption");
                OnPropertyChanged("CanSearchOnFirmName");
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the firm name is searched on.
        /// With the "All" option the name is not used.
        /// </summary>
        public bool CanSearchOnFirmName
        {
            get
            {
                return !_firmFilter.FirmNameSearchOption.Equals("All");
            }
        }

        /// <summary>
        /// Gets a command to create the filtered firm list.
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
            OnPropertyChanged("FirmName");
            OnPropertyChanged("FirmNameSearchOption");
            OnPropertyChanged("CanSearchOnFirmName");
        }

        #endregion //Public Members

        #region Non - Public Members

        /// <summary>
        /// This function will close the dialog and apply the filter to the firms.
        /// </summary>
        private void Create()
        {
            List<string> errors = new List<string>();
            if (_firmFilter.IsValid(ref errors))
            {
                base.CloseCommand.Execute(null);
                ((FirmListViewModel)this.ParentViewModel).ApplyFilter();
            }
            else
            {
                string error = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_FirmFilterViewModel_CannotCreate, StringResource.Error_Errors, error, StringResource.Close);
            }
        }

        #endregion //Non - Public Members
    }

    #endregion //FirmFilterViewModel
}
