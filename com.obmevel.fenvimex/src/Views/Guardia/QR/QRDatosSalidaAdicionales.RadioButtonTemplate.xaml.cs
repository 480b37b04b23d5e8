/*
 * Builds, in code, the control template for the visit-type radio buttons: an 82-unit square frame
 * holding a grid with a ring-and-dot indicator at its top right and a ContentPresenter for each
 * button's own content. Styles are looked up by key, first in the page's resources and then in the
 * application's. The inner dot is registered as "Check" in a name scope on the frame, so lookups
 * by that name inside the template resolve to it.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using SkiaSharp;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    public partial class QRDatosSalidaAdicionales : ContentPage
    {
        private ControlTemplate CreateTipoVisitaRadioButtonTemplate()
        {
            // The method group serves as a factory, so each templated button gets its own fresh
            // tree of views and no element is shared between buttons.
            return new ControlTemplate(CreateTipoVisitaRadioButtonContent);
        }

        private object CreateTipoVisitaRadioButtonContent()
        {
            var outerEllipse = new Ellipse
            {
                Style = FindStyle("EllipseRadioButtonStyle"),
                HeightRequest = 18d,
                WidthRequest = 18d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StrokeThickness = 1d
            };

            var check = new Ellipse
            {
                Style = FindStyle("EllipseRadioButtonCheckStyle"),
                HeightRequest = 10d,
                WidthRequest = 10d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StrokeThickness = 0d,
                StyleId = "Check"
            };

            // Both ellipses sit centered in this 20x20 cell, so the 10-unit dot lands concentric
            // inside the 18-unit ring.
            var indicatorGrid = new Grid
            {
                HeightRequest = 20d,
                WidthRequest = 20d,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            indicatorGrid.Children.Add(outerEllipse);
            indicatorGrid.Children.Add(check);

            var contentGrid = new Grid
            {
                Margin = new Thickness(4d),
                WidthRequest = 82d
            };
            // Both children share the grid's single cell; the presenter is added last, so it draws
            // above the indicator where they overlap.
            contentGrid.Children.Add(indicatorGrid);
            contentGrid.Children.Add(new ContentPresenter());

            var frame = new Frame
            {
                Style = FindStyle("FrameRadioButtonTipoVisita"),
                Padding = new Thickness(0d),
                HasShadow = false,
                HeightRequest = 82d,
                WidthRequest = 82d,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Content = contentGrid
            };

            // The name scope is set on the frame because it is the template's root.
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(frame, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("Check", check);

            return frame;
        }

        private Style FindStyle(string key)
        {
            // Page resources are checked first so they override application ones; a key found here
            // whose value is not a Style yields null without checking the application.
            if (Resources != null && Resources.TryGetValue(key, out var localValue))
                return localValue as Style;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as Style;

            // A null Style leaves the element with its default appearance.
            return null;
        }
    }
}
