/*
 * Sets up the app's Shell: it registers route names for pages that are not part of the Shell's
 * visual hierarchy, so Shell navigation can reach them by name, then binds a ShellViewModel as the
 * binding context. ModificarOpcionesShell lets callers run that view model's command.
 */
using com.obmevel.fenvimex.Views.Guardia;
using com.obmevel.fenvimex.Views.Guardia.QR;
using com.obmevel.fenvimex.Views;
using com.obmevel.fenvimex.Views.Guardia.Fotos;
using Xamarin.Forms;

namespace com.obmevel.fenvimex
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        ShellViewModel viewModel;
        public AppShell()
        {
            InitializeComponent();

            // Routes built with nameof equal the page class name. The three literal routes below
            // differ from their class names, so navigation must use those exact strings.
            Routing.RegisterRoute(nameof(QREscanearEntrada), typeof(QREscanearEntrada));
            Routing.RegisterRoute(nameof(QREstatusLecturaEntrada), typeof(QREstatusLecturaEntrada));
            Routing.RegisterRoute(nameof(QRDatosAdicionales), typeof(QRDatosAdicionales));
            Routing.RegisterRoute(nameof(QRDatosManuales), typeof(QRDatosManuales));
            Routing.RegisterRoute("TomarFoto", typeof(TomarFotoPage));
            Routing.RegisterRoute("EditarFotoCapturada", typeof(EditarFotoCapturadaPage));
            Routing.RegisterRoute("ProfileEdit", typeof(ProfileEditPage));
            Routing.RegisterRoute(nameof(RevisarFotoCapturada), typeof(RevisarFotoCapturada));
            Routing.RegisterRoute(nameof(RevisarFotoBitacora), typeof(RevisarFotoBitacora));
            Routing.RegisterRoute(nameof(SeleccionarGuardia), typeof(SeleccionarGuardia));
            Routing.RegisterRoute(nameof(AgregarGuardia), typeof(AgregarGuardia));
            Routing.RegisterRoute(nameof(QREscanearSalida), typeof(QREscanearSalida));
            Routing.RegisterRoute(nameof(QREstatusLecturaSalida), typeof(QREstatusLecturaSalida));
            Routing.RegisterRoute(nameof(QRDatosSalidaAdicionales), typeof(QRDatosSalidaAdicionales));
            Routing.RegisterRoute(nameof(QRDatosSalidaManuales), typeof(QRDatosSalidaManuales));
            Routing.RegisterRoute(nameof(DetalleRegistroBitacora), typeof(DetalleRegistroBitacora));

            // Data bindings on this Shell resolve against this view model once it is assigned as
            // BindingContext.
            viewModel = new ShellViewModel();
            BindingContext = viewModel;
        }

        public void ModificarOpcionesShell()
        {
            // The command runs only when CanExecute allows it, and null is passed as the parameter
            // to both calls.
            if (viewModel.SetModificarOpcionesShellCommand.CanExecute(null))
            {
                viewModel.SetModificarOpcionesShellCommand.Execute(null);
            }
        }
    }
}
