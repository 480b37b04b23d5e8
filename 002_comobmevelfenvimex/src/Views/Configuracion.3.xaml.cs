using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views {
    public partial class Configuracion : ContentPage {
        public Configuracion() {
            // Loads the XAML layout; elements declared there exist only after this call.
            InitializeComponent();

        }
    }
}
