/*
 * Code-behind for a XAML-compiled page that only loads its markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateOS : ContentPage
    {
        public UpdateOS()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
