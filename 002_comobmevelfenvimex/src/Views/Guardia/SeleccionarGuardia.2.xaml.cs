using System;
using System.Collections.Generic;
using com.obmevel.peldenoap.CommonElements.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeleccionarGuardia : ContentPage
    {
        public SeleccionarGuardia()
        {
            InitializeComponent();
        }

        public void OnCancelar(System.Object sender, System.EventArgs e)
        {
            // Not awaited, so the modal closes without animation while this method returns.
            Navigation.PopModalAsync(false);
        }
        public async void Handle_ItemAppearing(System.Object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            var items = listaGuardias.ItemsSource as System.Collections.IList;

            // Only the last item triggers a page load, and only when it is an Accessory; other
            // item types never load more.
            if (items != null && e.ItemIndex == items.Count - 1 && e.Item is Accessory lastAccessory)
            {
                // async void handler: an exception thrown by the load is not caught here.
                await ((SeleccionarGuardiaViewModel)BindingContext).LoadPrimerGuardiasPaginadosAsync();
            }
        }
    }
}
