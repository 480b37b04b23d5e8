/*
 * Wraps the call to XCT.Init so the Xamarin Community Toolkit gets initialized.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
