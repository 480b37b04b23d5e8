/*
 * Declares one method, DismissKeyboard, which returns an int.
 */
namespace com.obmevel.fenvimex.KeyboardManager.Interface
{
    public interface IForceKeyboardDismissalService
    {
        int DismissKeyboard();
    }
}
