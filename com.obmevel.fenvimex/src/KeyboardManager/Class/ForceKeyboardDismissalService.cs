/*
 * Asks the IForceKeyboardDismissalService implementation resolved through DependencyService to
 * hide the keyboard, returning its int result unchanged.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using com.obmevel.fenvimex.KeyboardManager.Interface;

namespace com.obmevel.fenvimex.KeyboardManager.Class
{
    [Preserve(AllMembers = true)]
    public class ForceKeyboardDismissalService : IForceKeyboardDismissalService
    {
        public int DismissKeyboard()
        {
            return DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
        }
    }
}
