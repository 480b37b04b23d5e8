using System.IO;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.Fotos
{
    /// <summary>
    /// Shows the photo TomarFotoPage has just written for tipoImagen in the data folder.
    /// "Aceptar" goes back past the camera to the page that asked for the photo, which reads the
    /// file when it appears; "Volver a tomar" goes back to the camera.
    /// </summary>
    [QueryProperty(nameof(TipoImagen), "tipoImagen")]
    public class EditarFotoCapturadaPage : ContentPage
    {
        private string tipoImagen;
        private readonly Image imgFoto;

        public string TipoImagen
        {
            get => tipoImagen;
            set => tipoImagen = HttpUtility.UrlDecode(value);
        }

        public EditarFotoCapturadaPage() : this("Aceptar")
        {
        }

        protected EditarFotoCapturadaPage(string textoAceptar)
        {
            var recursos = Application.Current.Resources;
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Style = (Style)recursos["MainBackgroundColor"];

            imgFoto = new Image
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var botonVolverATomar = CrearBoton("Volver a tomar", recursos);
            botonVolverATomar.Clicked += async (sender, e) => await VolverATomar();
            var botonAceptar = CrearBoton(textoAceptar, recursos);
            botonAceptar.Clicked += async (sender, e) => await Aceptar();

            Content = new StackLayout
            {
                Children =
                {
                    imgFoto,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = new Thickness(20),
                        Children = { botonVolverATomar, botonAceptar }
                    }
                }
            };
        }

        private static Button CrearBoton(string texto, ResourceDictionary recursos)
        {
            return new Button
            {
                Text = texto,
                CornerRadius = 20,
                BackgroundColor = (Color)recursos["LightThemeTextColor3"],
                TextColor = (Color)recursos["CommonTextColor"]
            };
        }

        /// <summary>
        /// The file is read on every appearance, so a retaken photo replaces the one shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Same names as TomarFotoPage writes: FOTOGUARDIA.jpg, else FOTO<tipo>.jpg.
            var nombre = TipoImagen == "FOTOGUARDIA" ? TipoImagen : "FOTO" + TipoImagen;
            var archivo = Path.Combine(FileSystem.AppDataDirectory, nombre + ".jpg");
            if (File.Exists(archivo))
            {
                var datos = File.ReadAllBytes(archivo);
                imgFoto.Source = ImageSource.FromStream(() => new MemoryStream(datos));
            }
        }

        protected virtual Task Aceptar() => Shell.Current.GoToAsync("../..");

        protected virtual Task VolverATomar() => Shell.Current.GoToAsync("..");
    }
}
