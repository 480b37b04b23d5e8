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
            // The view model comes from the BindingContext set by the XAML, so it is read only
            // after InitializeComponent; without that call it would be null.
            viewModel = BindingContext as AgregarGuardiaViewModel;
            viewModel.MostrarMensaje = OnMostrarMensaje;
            viewModel.CancelarProceso += OnCancelar;
        }

        protected override bool OnBackButtonPressed()
        {
            // The result of the base handler is ignored and true is always returned, so the system
            // never pops the page itself; leaving happens only through ProcesoCancelar.
            base.OnBackButtonPressed();
            ProcesoCancelar();

            return true;
        }

        private void OnCancelar(object sender, EventArgs e)
        {
            ProcesoCancelar();
        }

        private void ProcesoCancelar()
        {
            // Temporary files are erased before the check, so they are gone even when the user
            // then chooses to stay on the page.
            viewModel.EraseFiles();
            // ValidarDatos(false) returning 31 is treated as "nothing entered", so the page leaves
            // without asking; any other result means there is input to lose, and the user must
            // confirm.
            if (viewModel.ValidarDatos(false) == 31)
            {
                Shell.Current.GoToAsync("..");
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await DisplayAlert("Confirmar", "¿Desea descartar los cambios?", "Sí", "No");
                    if (answer)
                    {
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
                if (viewModel.GetPageDataCommand.CanExecute(null))
                {
                    viewModel.GetPageDataCommand.Execute(null);
                }
            }
        }

        async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        /// <summary>
        /// Typing in a field hides only that field's error, and only while it is showing.
        /// </summary>
        void OnTextChangedToUppercase(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry entry)
            {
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
