using com.obmevel.fenvimex.Models.DataBases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaBitacora : ContentPage
    {
        /// <summary>
        /// Holds the entry's photo as raw bytes; null until a photo is assigned.
        /// </summary>
        private byte[] FotoByte;
    }
}
