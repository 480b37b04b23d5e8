// Stand-in for Syncfusion.XForms.PopupLayout.PopupView and AnimationMode (Syncfusion.SfPopupLayout.XForms package),
// which no registry here serves: the pop-up of an SfPopupLayout. Each time it opens, its Content is built anew from
// ContentTemplate (then FooterTemplate below it), and inherits the layout's BindingContext.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AnimationMode
    {
        SlideOnTop
    }

    public class PopupView : ContentView
    {
        /// <summary>Kept as set; the host shows the pop-up without animation.</summary>
        public AnimationMode AnimationMode { get; set; }

        /// <summary>Kept as set; no header template is given, so none is built.</summary>
        public bool ShowHeader { get; set; } = true;

        public DataTemplate ContentTemplate { get; set; }

        public DataTemplate FooterTemplate { get; set; }

        /// <summary>Builds the pop-up's views from the templates; an empty template gives no view.</summary>
        internal void CrearVistas()
        {
            var vistas = new StackLayout();
            foreach (var plantilla in new[] { ContentTemplate, FooterTemplate })
            {
                if (Crear(plantilla) is View vista)
                {
                    vistas.Children.Add(vista);
                }
            }
            Content = vistas;
        }

        private static object Crear(DataTemplate plantilla)
        {
            try
            {
                return plantilla?.CreateContent();
            }
            catch (InvalidOperationException)
            {
                // A template written with nothing inside has no loader: it gives no view.
                return null;
            }
        }
    }
}
