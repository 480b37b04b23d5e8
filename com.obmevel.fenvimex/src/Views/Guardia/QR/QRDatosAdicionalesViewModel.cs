/*
 * Registers the entry of a visitor who holds a QR pass. The page command loads the community data
 * and then the photos, and it does so every time it runs. RegistrarEntradaCommand validates the
 * entry fields and copies the access type, vehicle, card, parking slot and details onto the pass.
 * It then completes the guard and time and saves the pass as an "ENTRADA" record with no manual
 * container.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Additional data of a QR entry. The pass comes from DicInformacionQR under the "token"
    /// query value, where the status page left the server's record.
    /// </summary>
    class QRDatosAdicionalesViewModel : QRDatosAccesoViewModel, IQueryAttributable
    {
        private ICommand getPageDataCommand;
        private ICommand registrarEntradaCommand;

        public ICommand GetPageDataCommand => getPageDataCommand ??
            (getPageDataCommand = new Command(async () => await ExecuteRefresh()));

        public ICommand RegistrarEntradaCommand => registrarEntradaCommand ??
            (registrarEntradaCommand = new Command(async () => await RegistrarEntrada()));

        private async Task ExecuteRefresh()
        {
            await CargarFraccionamiento();
            CargarFotos();
        }

        private async Task RegistrarEntrada()
        {
            // IsBusy is set inside the try and cleared in finally. A second tap during a save
            // returns here, and an early return after the warning still frees the page.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                var faltantes = ValidarCamposEntrada();
                if (await AvisarFaltantes(faltantes))
                    return;

                InfoQR.TipoAccesoVisitante = TipoAccesoVisitante;
                InfoQR.Placas = Placas;
                InfoQR.MarcaVehiculo = MarcaVehiculo;
                InfoQR.ColorVehiculo = ColorVehiculo;
                InfoQR.NumTarjeton = NumTarjeton;
                InfoQR.NumCajon = NumCajon;
                InfoQR.DetallesAdicionales = DetallesAdicionales;
                (InfoQR.IDGuardia, InfoQR.NombreGuardia, InfoQR.FechaAccesoUTC) = await CompletarDatosAcceso(InfoQR);

                await GuardarAcceso("ENTRADA", InfoQR, null);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
