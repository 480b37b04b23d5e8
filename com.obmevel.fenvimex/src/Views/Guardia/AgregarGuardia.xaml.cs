/*
 * Code-behind for a Xamarin.Forms page that takes its view model from the BindingContext set up
 * during InitializeComponent and connects the view model's message callback and cancel event to
 * this page's alerts and navigation. Both the hardware back button and the view model's cancel
 * event run the same cancel routine, which either leaves at once or asks for confirmation first.
 * Page data is loaded through the view model's command each time the page appears. Typing in the
 * name or corporation entries clears that field's error flag.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgregarGuardia : ContentPage
    {
        AgregarGuardiaViewModel viewModel;

        public AgregarGuardia()
        {
            InitializeComponent();
            // The constructor depends on BindingContext being an AgregarGuardiaViewModel here,
            // since the next lines dereference it.
            viewModel = BindingContext as AgregarGuardiaViewModel;
            viewModel.MostrarMensaje = OnMostrarMensaje;
            viewModel.CancelarProceso += OnCancelar;
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            ProcesoCancelar();

            // Returning true stops the default back navigation, so leaving the page happens only
            // through ProcesoCancelar.
            return true;
        }

        private void OnCancelar(object sender, EventArgs e)
        {
            ProcesoCancelar();
        }

        private void ProcesoCancelar()
        {
            // ValidarDatos(false) returning 31 is treated as "nothing entered", so the page leaves
            // without asking; any other result means there is input to lose, and the user must
            // confirm. Temporary files are erased only when the page is left, so they stay when
            // the user chooses to stay on the page.
            if (viewModel.ValidarDatos(false) == 31)
            {
                viewModel.EraseFiles();
                Shell.Current.GoToAsync("..");
            }
            else
            {
                // The confirmation runs asynchronously, so ProcesoCancelar returns before the user
                // answers.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await DisplayAlert("Confirmar", "¿Desea descartar los cambios?", "Sí", "No");
                    if (answer)
                    {
                        viewModel.EraseFiles();
                        await Shell.Current.GoToAsync("..");
                    }
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel != null)
            {
                // The command is run on every appearance, but only if its CanExecute allows it.
                if (viewModel.GetPageDataCommand.CanExecute(null))
                {
                    viewModel.GetPageDataCommand.Execute(null);
                }
            }
        }

        async Task OnMostrarMensaje(string mensaje)
        {
            // The returned task completes only when the user dismisses the alert.
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        void OnTextChangedToUppercase(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry entry)
            {
                // Only the flag of the entry that raised the event is cleared, and only when it is
                // currently set.
                if (entry == EntryNombre && viewModel.MostrarErrorNombre)
                {
                    viewModel.MostrarErrorNombre = false;
                }
                else if (entry == EntryApellidoPaterno && viewModel.MostrarErrorApellidoPaterno)
                {
                    viewModel.MostrarErrorApellidoPaterno = false;
                }
                else if (entry == EntryApellidoMaterno && viewModel.MostrarErrorApellidoMaterno) 
                { 
                    viewModel.MostrarErrorApellidoMaterno = false;
                }
                else if(entry == EntryCorporacion && viewModel.MostrarErrorCorporacion)
                {
                    viewModel.MostrarErrorCorporacion = false;
                }
            }
        }
    }
}
