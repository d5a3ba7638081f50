/*
 * Pairs a display name with an ICommand; the constructor throws ArgumentNullException for a null
 * command and sets DisplayName on the base view model.
 */
using System;
using System.Windows.Input;
namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class CommandViewModel : ViewModelBase
    {
        public CommandViewModel(string displayName, ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            base.DisplayName = displayName;
            Command = command;
        }


        public ICommand Command
        {
            get;
            private set;
        }
    }
}
