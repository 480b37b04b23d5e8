/*
 * Registers the exit of a visitor who holds a scanned QR pass. RegistrarSalidaCommand validates
 * the name read from the pass together with the captured fields. It then copies the card number
 * and access type onto the pass, fills in the guard and time through CompletarDatosAcceso, and
 * saves the pass as a "SALIDA" record. IsBusy lets only one registration run at a time.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Exit data of a QR pass: the visitor's name comes from the pass; the card number and the
    /// access type are captured here.
    /// </summary>
    class QRDatosAdicionalesSalidaViewModel : QRDatosAccesoViewModel, IQueryAttributable
    {
        private ICommand getPageDataCommand;
        private ICommand registrarSalidaCommand;

        public ICommand GetPageDataCommand => getPageDataCommand ??
            (getPageDataCommand = new Command(async () => await CargarFraccionamiento()));

        public ICommand RegistrarSalidaCommand => registrarSalidaCommand ??
            (registrarSalidaCommand = new Command(async () => await RegistrarSalida()));

        private async Task RegistrarSalida()
        {
            // A tap that arrives while a registration is still running is ignored here.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                var faltantes = ValidarCamposSalida(InfoQR.NombreDescripcion);
                // A true result ends the method before the pass is changed or saved, and the
                // finally block still clears IsBusy.
                if (await AvisarFaltantes(faltantes))
                    return;

                InfoQR.TipoAccesoVisitante = TipoAccesoVisitante;
                InfoQR.NumTarjeton = NumTarjeton;
                (InfoQR.IDGuardia, InfoQR.NombreGuardia, InfoQR.FechaAccesoUTC) = await CompletarDatosAcceso(InfoQR);

                await GuardarAcceso("SALIDA", InfoQR, null);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
