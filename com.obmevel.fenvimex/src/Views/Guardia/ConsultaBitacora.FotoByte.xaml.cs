/*
 * Gives the partial ConsultaBitacora page a private byte array field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    public partial class ConsultaBitacora : ContentPage
    {
        /// <summary>
        /// Defaults to null until assigned.
        /// </summary>
        private byte[] FotoByte;
    }
}
