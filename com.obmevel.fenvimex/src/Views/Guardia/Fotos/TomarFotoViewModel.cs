/*
 * Holds the image type a photo page was opened for and turns command taps into an event.
 * Navigation supplies tipoImagen, which is URL-decoded into TipoImagen, and TomarFotografiaCommand
 * raises TomarFotografia for the page to capture.
 */
using com.obmevel.fenvimex.Models;
using Syncfusion.XForms.Buttons;
using System;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using System.Web;
using System.Collections.Generic;

namespace com.obmevel.fenvimex.Views.Guardia.Fotos
{
    internal class TomarFotoViewModel : ItemViewModelParent, IQueryAttributable
    {
        public EventHandler TomarFotografia;
        private ICommand tomarFotografiaCommand;
        public string TipoImagen { get; set; }
        public TomarFotoViewModel()
        {
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // Indexing throws KeyNotFoundException when the query lacks tipoImagen.
            TipoImagen = HttpUtility.UrlDecode(query["tipoImagen"]);
        }

        public ICommand TomarFotografiaCommand
        {
            get
            {
                // Built on first access, then the same Command is reused.
                return tomarFotografiaCommand ??
                    (tomarFotografiaCommand = new Command(() => { CapturarFoto(); }));
            }

        }

        private void CapturarFoto()
        {
            TomarFotografia?.Invoke(this, null);
        }
    }
}
