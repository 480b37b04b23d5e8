/*
 * Declares one parameterless method, CallOnResume, with no return value.
 */
namespace com.obmevel.fenvimex.Interfaces
{
    public interface ICallOnResume
    {
        void CallOnResume();
    }
}
