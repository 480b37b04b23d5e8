/*
 * Displays a page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoCameraPage : ContentPage
	{
		public NoCameraPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
