/*
 * Records which dialog button was clicked, starting as DefualtCloseButton until a click sets it.
 */
using BelraRix.StoreAssistant.UI.View;

namespace BelraRix.StoreAssistant.UI.ViewModel
{
    public class DialogResultHandler
    {
        public Dialog.ClickedButton ClickedButton { get; set; }

        public DialogResultHandler()
        {
            this.ClickedButton = Dialog.ClickedButton.DefualtCloseButton;
        }

    }
}
