using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.Fotos
{
    /// <summary>
    /// Shows a photo already taken (query tipoImagen) full size. "Regresar" goes back;
    /// "Volver a tomar" replaces this page with the camera, so that accepting the new photo
    /// returns to the page that asked for it.
    /// </summary>
    public class RevisarFotoCapturada : EditarFotoCapturadaPage
    {
        public RevisarFotoCapturada() : base("Regresar")
        {
        }

        protected override Task Aceptar() => Shell.Current.GoToAsync("..");

        protected override Task VolverATomar() => Shell.Current.GoToAsync("../TomarFoto?tipoImagen=" + TipoImagen);
    }
}
