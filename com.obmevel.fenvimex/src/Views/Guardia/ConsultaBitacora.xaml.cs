/*
 * Shows a list of log records with a filter popup, and drives both through the view model that the
 * XAML sets as BindingContext. The constructor hooks the view model's message callback and popup
 * events to this page, so the view model can raise alerts and open or close the popup without
 * referencing the page. Reloading runs on every appearance, and reaching the last row executes
 * ItemAppearingCommand. The radio handlers keep the access flags and the filter flags mutually
 * exclusive by clearing the others. The filter handlers also enable only the matching input and
 * blank the other inputs, and the picker handler turns a chosen property name into its code.
 */
using com.obmevel.fenvimex.Containers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Licensing;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaBitacora : ContentPage
    {
        /// <summary>
        /// Read once from BindingContext; the radio and picker handlers dereference it without a
        /// null check, so they depend on the constructor having found it.
        /// </summary>
        ConsultaBitacoraViewModel viewModel;
        public ConsultaBitacora()
        {
            InitializeComponent();
            // The as cast gives null when BindingContext is not a ConsultaBitacoraViewModel, and
            // the next line would then throw, so the XAML must set that context before this runs.
            viewModel = BindingContext as ConsultaBitacoraViewModel;
            // The message callback is assigned, replacing any previous one, while the popup
            // handlers below are added to events.
            viewModel.MostrarMensaje = OnMostrarMensaje;
            viewModel.ClosePopUp += OnClosePopUp;
            viewModel.ShowPopUp += OnShowPopUp;
            // The footer and the row are built in code, so they are set here once the
            // XAML elements exist.
            popupLayout.PopupView.FooterTemplate = LoadFooterTemplate();
            avisosListView.ItemTemplate = new DataTemplate(LoadItemTemplate);
        }

        /// <summary>
        /// Runs while the popup is closing; the command gets this same CancelEventArgs, so whatever
        /// Cancel holds after Execute decides whether the popup stays open.
        /// </summary>
        private void PopupLayout_Closing(object sender, CancelEventArgs e)
        {
            if (viewModel != null && viewModel.FilterValidationCommand.CanExecute(e))
            {
                viewModel.FilterValidationCommand.Execute(e);
            }
            else
            {
                // When validation cannot run, Cancel is forced to false so the popup is never kept
                // open.
                e.Cancel = false;
            }
        }

        private void OnClosePopUp(object sender, EventArgs ea)
        {
            popupLayout.IsOpen = false;
        }

        private void OnShowPopUp(object sender, EventArgs ea)
        {
            popupLayout.Show(false);
        }

        /// <summary>
        /// Returns a Task so the view model can await the alert before continuing.
        /// </summary>
        async Task OnMostrarMensaje(string mensaje)
        {
            await DisplayAlert("Atención", mensaje, "Ok");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first, so returning to the page fetches the
            // data again.
            if (viewModel != null && viewModel.GetPageDataCommand.CanExecute(null))
            {
                viewModel.GetPageDataCommand.Execute(null);
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is RegistrosBitacoraContainer registro)
            {
                if (this.viewModel != null && this.viewModel.MostrarDetalleRegistroCommand.CanExecute(registro))
                {
                    this.viewModel.MostrarDetalleRegistroCommand.Execute(registro);
                }
                // Clearing the selection lets the same row be tapped again; the ItemSelected event
                // this raises carries a null item, which the type test above skips.
                avisosListView.SelectedItem = null;
            }
        }

        void Handle_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // True only for the last element of ListaBitacora when the list holds at least two,
            // e.g. with 10 records the row at index 9 fires it, while a single record never does.
            if (e != null && e.Item != null && e.Item is RegistrosBitacoraContainer &&
                this.viewModel.ListaBitacora.IndexOf(e.Item as RegistrosBitacoraContainer) == this.viewModel.ListaBitacora.Count - 1 &&
                this.viewModel.ListaBitacora.Count > 1)
            {
                if (this.viewModel != null && this.viewModel.ItemAppearingCommand.CanExecute(null))
                {
                    this.viewModel.ItemAppearingCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Checking one access option clears the other two flags; unchecking does nothing, and
        /// IsChecked == true also skips a null state.
        /// </summary>
        void RadioBtnAccesoTodos(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BlnAccesoEntrada = false;
                    viewModel.BlnAccesoSalida = false;
                }
            }
        }

        void RadioBtnAccesoEntrada(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BlnAccesoTodos = false;
                    viewModel.BlnAccesoSalida = false;
                }
            }
        }

        void RadioBtnAccesoSalida(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BlnAccesoEntrada = false;
                    viewModel.BlnAccesoTodos = false;
                }
            }
        }

        /// <summary>
        /// "None" filter: disables every input and clears the plate, card number and house
        /// selection, so no stale value goes along with the query.
        /// </summary>
        void RadioBtnNinguno(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BoolFiltraTarjeton = false;
                    viewModel.BoolFiltraCasa = false;
                    viewModel.BoolFiltraPlaca = false;
                    viewModel.BoolFiltraNinguno = true;
                    viewModel.EnableEntryPlaca = false;
                    viewModel.EnableEntryTarjeton = false;
                    viewModel.EnablePickerCasa = false;
                    // Only the chosen option gets the active text color; the other three get the
                    // inactive one.
                    viewModel.ColorTextOpcionNinguno = viewModel.ColorActiveTextChoice;
                    viewModel.ColorTextOpcionPlaca = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionTarjeton = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionCasa = viewModel.ColorDeactiveTextChoice;
                    viewModel.StrPlacas = null;
                    viewModel.StrNumTarjeton = null;
                    // -1 is the Picker value for no selection, which OnPickerSelectedIndexChanged
                    // also ignores.
                    viewModel.PickerCasaSelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Plate filter: StrPlacas is left as typed, while the card number and house selection are
        /// cleared.
        /// </summary>
        void RadioBtnPlaca(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BoolFiltraTarjeton = false;
                    viewModel.BoolFiltraCasa = false;
                    viewModel.BoolFiltraNinguno = false;
                    viewModel.BoolFiltraPlaca = true;
                    viewModel.EnableEntryPlaca = true;
                    viewModel.EnableEntryTarjeton = false;
                    viewModel.EnablePickerCasa = false;
                    viewModel.ColorTextOpcionNinguno = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionPlaca = viewModel.ColorActiveTextChoice;
                    viewModel.ColorTextOpcionTarjeton = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionCasa = viewModel.ColorDeactiveTextChoice;
                    viewModel.StrNumTarjeton = null;
                    viewModel.PickerCasaSelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Card filter: mirrors the plate case, keeping StrNumTarjeton and clearing the plate and
        /// house selection.
        /// </summary>
        void RadioBtnTarjeton(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BoolFiltraCasa = false;
                    viewModel.BoolFiltraPlaca = false;
                    viewModel.BoolFiltraNinguno = false;
                    viewModel.BoolFiltraTarjeton = true;
                    viewModel.EnableEntryPlaca = false;
                    viewModel.EnableEntryTarjeton = true;
                    viewModel.EnablePickerCasa = false;
                    viewModel.ColorTextOpcionNinguno = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionPlaca = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionTarjeton = viewModel.ColorActiveTextChoice;
                    viewModel.ColorTextOpcionCasa = viewModel.ColorDeactiveTextChoice;
                    viewModel.StrPlacas = null;
                    viewModel.PickerCasaSelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// House filter: the picker index is not reset, so a house chosen earlier stays selected
        /// when this option is picked again.
        /// </summary>
        void RadioBtnCasa(System.Object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.IsChecked == true)
                {
                    viewModel.BoolFiltraTarjeton = false;
                    viewModel.BoolFiltraPlaca = false;
                    viewModel.BoolFiltraNinguno = false;
                    viewModel.BoolFiltraCasa = true;
                    viewModel.EnableEntryPlaca = false;
                    viewModel.EnableEntryTarjeton = false;
                    viewModel.EnablePickerCasa = true;
                    viewModel.ColorTextOpcionNinguno = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionPlaca = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionTarjeton = viewModel.ColorDeactiveTextChoice;
                    viewModel.ColorTextOpcionCasa = viewModel.ColorActiveTextChoice;
                    viewModel.StrPlacas = null;
                    viewModel.StrNumTarjeton = null;
                }
            }
        }

        /// <summary>
        /// Maps the picker's displayed name back to a property code; the view model's list must
        /// contain the same names the picker shows.
        /// </summary>
        void OnPickerSelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            // At -1 nothing happens, so StrClaveProp keeps its previous code after the selection
            // is reset.
            if (selectedIndex != -1)
            {
                string name = picker.Items[selectedIndex];
                // Matches by name only: with duplicate names the first entry wins, and with no
                // match StrClaveProp is left unchanged.
                var result = viewModel.ListaPropiedadesDisponibles.Where(x => x.Nombre == name).FirstOrDefault();
                if (result != null)
                {
                    viewModel.StrClaveProp = result.Codigo.ToString();
                }
            }
        }
    }
}
