/*
 * Registers a manual exit for a visitor who has no pass. Each refresh reads the community key
 * again from the first cached community row. RegistrarSalidaCommand validates the typed name and
 * the captured fields. It then saves an AccesoManualContainer holding only the community, visitor
 * name, access type and card number, plus guard and time, as a "SALIDA" record.
 */
using com.obmevel.SharedElementsNetCore.Containers;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    /// <summary>
    /// Manual exit: the visitor's name, card number and access type, sent as an
    /// AccesoManualContainer of the community in the local cache.
    /// </summary>
    class QRDatosSalidaManualesViewModel : QRDatosAccesoViewModel
    {
        private string claveFracc;
        private ICommand getPageDataCommand;
        private ICommand registrarSalidaCommand;

        public ICommand GetPageDataCommand => getPageDataCommand ??
            (getPageDataCommand = new Command(async () => await ExecuteRefresh()));

        public ICommand RegistrarSalidaCommand => registrarSalidaCommand ??
            (registrarSalidaCommand = new Command(async () => await RegistrarSalida()));

        private async Task ExecuteRefresh()
        {
            claveFracc = (await CargarFraccionamiento()).InternalObject1?.FirstOrDefault()?.ClaveFraccionamiento;
        }

        private async Task RegistrarSalida()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                // The typed name is validated here, while the QR exit page passes the name taken
                // from the pass.
                var faltantes = ValidarCamposSalida(NombreVisitante);
                if (await AvisarFaltantes(faltantes))
                    return;

                var acceso = new AccesoManualContainer
                {
                    ClaveFracc = claveFracc,
                    NombreFraccionamiento = NombreFraccionamiento,
                    NombreVisitante = NombreVisitante,
                    TipoAccesoVisitante = TipoAccesoVisitante,
                    NumTarjeton = NumTarjeton
                };
                (acceso.IDGuardia, acceso.NombreGuardia, acceso.FechaAccesoUTC) = await CompletarDatosAcceso(acceso);

                // The QR pass slot stays null because this record is built only from typed data.
                await GuardarAcceso("SALIDA", null, acceso);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
