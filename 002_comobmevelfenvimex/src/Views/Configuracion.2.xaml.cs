using Plugin.SimpleAudioPlayer;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views
{
    public partial class Configuracion : ContentPage
    {
        public Configuracion()
        {
            // Builds the XAML layout; imgMain stays null until this runs.
            InitializeComponent();
        }
    }
}
