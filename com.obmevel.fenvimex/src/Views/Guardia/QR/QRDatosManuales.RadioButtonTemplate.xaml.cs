/*
 * Builds the radio button control template: a fixed 82-unit square frame whose inner grid overlays
 * a small ring-and-dot indicator in its top-right corner on a ContentPresenter. The frame, ring
 * and dot take their looks from dynamic resource styles, and the dot is registered as Check in the
 * frame's name scope.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    public partial class QRDatosManuales : ContentPage
    {
        #region TEMPLATES
        private static ControlTemplate CrearTemplateRadioButtonTipoVisita()
        {
            // The factory lambda runs each time the template is applied, so each radio button gets
            // its own new element tree instead of sharing one.
            return new ControlTemplate(() =>
            {
                Frame frameRadioButton = new Frame()
                {
                    Padding = new Thickness(0),
                    HasShadow = false,
                    HeightRequest = 82,
                    WidthRequest = 82,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    CornerRadius = 5
                };
                // A dynamic resource stays linked to its key, so replacing that resource later
                // restyles buttons already on screen.
                frameRadioButton.SetDynamicResource(VisualElement.StyleProperty, "FrameRadioButtonTipoVisita");

                // Children added to this grid share its single cell and overlap; the margin of 4
                // insets them from the frame edge.
                Xamarin.Forms.Grid gridContenido = new Xamarin.Forms.Grid()
                {
                    Margin = new Thickness(4),
                    WidthRequest = 82
                };

                // Both ellipses are centred in this 20 by 20 box, so the 18 ring and 10 dot form
                // concentric circles.
                Xamarin.Forms.Grid gridCirculos = new Xamarin.Forms.Grid()
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };

                Ellipse ellipseBorde = new Ellipse()
                {
                    HeightRequest = 18,
                    WidthRequest = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    StrokeThickness = 1
                };
                ellipseBorde.SetDynamicResource(VisualElement.StyleProperty, "EllipseRadioButtonStyle");
                gridCirculos.Children.Add(ellipseBorde);

                Ellipse ellipseCheck = new Ellipse()
                {
                    HeightRequest = 10,
                    WidthRequest = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    StrokeThickness = 0,
                    StyleId = "Check"
                };
                ellipseCheck.SetDynamicResource(VisualElement.StyleProperty, "EllipseRadioButtonCheckStyle");
                gridCirculos.Children.Add(ellipseCheck);

                gridContenido.Children.Add(gridCirculos);
                // The ContentPresenter shows the radio button's own Content beneath the indicator.
                gridContenido.Children.Add(new ContentPresenter());

                // Registering the dot as Check on the template root lets lookups by that name,
                // such as visual state setters, find it.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(frameRadioButton, nameScope);
                ((INameScope)nameScope).RegisterName("Check", ellipseCheck);

                frameRadioButton.Content = gridContenido;
                return frameRadioButton;
            });
        }
        #endregion
    }
}
