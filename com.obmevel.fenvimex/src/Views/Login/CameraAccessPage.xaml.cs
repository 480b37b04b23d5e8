/*
 * Code-behind for a XAML page that builds its own view model and makes it the data source for the
 * markup's bindings.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace com.obmevel.fenvimex.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraAccessPage : ContentPage
    {
        CameraAccessPageViewModel viewModel;

        public CameraAccessPage()
        {
            InitializeComponent();
 
            viewModel = new CameraAccessPageViewModel();

            // Set after InitializeComponent so the bindings declared in the XAML resolve against
            // this view model.
            this.BindingContext = viewModel;

        }
    }
}
