/*
 * Shows a stored log photo full screen. The route's tipoImagen is URL-decoded, and the page hides
 * the Shell bars and builds, in code, a zoomable image above a back button. Each appearance loads
 * the matching file from the app data folder.
 */
using System.IO;
using System.Web;
using com.obmevel.fenvimex.Controllers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// One photo of a log record full size (query tipoImagen: IDVEHICULO1, PLACAS1 or
    /// IDPEATONAL1, the FOTO&lt;tipo&gt;.jpg file the list wrote), zoomable; "Regresar" goes
    /// back and the file is kept.
    /// </summary>
    [QueryProperty(nameof(TipoImagen), "tipoImagen")]
    public class RevisarFotoBitacora : ContentPage
    {
        private string tipoImagen;
        private readonly Image imgFoto;

        public string TipoImagen
        {
            get => tipoImagen;
            // Decoded here so that an escaped route value still matches the file name built in
            // OnAppearing.
            set => tipoImagen = HttpUtility.UrlDecode(value);
        }

        public RevisarFotoBitacora()
        {
            var recursos = Application.Current.Resources;
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Style = (Style)recursos["MainBackgroundColor"];

            imgFoto = new Image { Aspect = Aspect.AspectFit };
            var botonRegresar = new Button
            {
                Text = "Regresar",
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = (Color)recursos["LightThemeTextColor3"],
                TextColor = (Color)recursos["CommonTextColor"]
            };
            botonRegresar.Clicked += async (sender, e) => await Shell.Current.GoToAsync("..");

            Content = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 20),
                Children =
                {
                    new PinchAndPanContainer { Content = imgFoto, VerticalOptions = LayoutOptions.FillAndExpand },
                    botonRegresar
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Example: tipoImagen PLACAS1 reads FOTOPLACAS1.jpg in FileSystem.AppDataDirectory. A
            // missing file leaves the image as it was, which is empty on the first visit.
            var archivo = Path.Combine(FileSystem.AppDataDirectory, "FOTO" + TipoImagen + ".jpg");
            if (File.Exists(archivo))
            {
                // The bytes are read once and the file is closed. The factory wraps them in a new
                // stream on each call, so the image can read them again.
                var datos = File.ReadAllBytes(archivo);
                imgFoto.Source = ImageSource.FromStream(() => new MemoryStream(datos));
            }
        }
    }
}
