using System;
using System.ComponentModel;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Base class for all view models: change notification, the display name, the navigation
    /// actions that open the program's windows, and disposal.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Constructor

        protected ViewModelBase()
        {
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Returns the user-friendly name of this object.
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Returns the title of the window that shows this view model.
        /// </summary>
        public virtual string TitleName
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// The navigation actions that the program's start handed to Core; they open every window
        /// and dialog.
        /// </summary>
        public INavigationActions NavigationActions
        {
            get { return CoreController.Instance.NavigationActions; }
        }

        #endregion // Properties

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged Members

        #region IDisposable Members

        /// <summary>
        /// Invoked when this object is being removed from the application.
        /// </summary>
        public void Dispose()
        {
            this.OnDispose();
        }

        /// <summary>
        /// Child classes can override this method to perform clean-up logic, such as removing
        /// event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion // IDisposable Members
    }
}
