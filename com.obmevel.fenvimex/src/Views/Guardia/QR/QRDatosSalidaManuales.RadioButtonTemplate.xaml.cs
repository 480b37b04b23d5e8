/*
 * Builds in code a control template for the page's visit-type radio buttons. Each button becomes
 * an 82-unit frame holding a grid with a small circular mark at its top-right and a
 * ContentPresenter for the button's own content. Styles are fetched by key, first from the page's
 * resources and then from the application's. The inner dot is registered as "Check" in a name
 * scope attached to the frame, so it can be looked up by that name within each templated button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;


namespace com.obmevel.fenvimex.Views.Guardia.QR
{
    public partial class QRDatosSalidaManuales : ContentPage
    {
        private ControlTemplate CreateRadioButtonTipoVisitaTemplate()
        {
            // The factory lambda runs for each control that uses the template, so every radio
            // button gets its own frame, ellipses and name scope.
            return new ControlTemplate(() =>
            {
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    HasShadow = false,
                    HeightRequest = 82,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 82,
                    Style = (Style)FindStaticResource("FrameRadioButtonTipoVisita")
                };

                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);

                var contentGrid = new Grid
                {
                    Margin = new Thickness(4),
                    WidthRequest = 82
                };

                var markGrid = new Grid
                {
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 20
                };

                var outerEllipse = new Ellipse
                {
                    Style = (Style)FindStaticResource("EllipseRadioButtonStyle"),
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    StrokeThickness = 1,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 18
                };
                markGrid.Children.Add(outerEllipse);

                var check = new Ellipse
                {
                    StyleId = "Check",
                    Style = (Style)FindStaticResource("EllipseRadioButtonCheckStyle"),
                    HeightRequest = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    StrokeThickness = 0,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 10
                };
                ((INameScope)nameScope).RegisterName("Check", check);
                markGrid.Children.Add(check);

                contentGrid.Children.Add(markGrid);
                // This is added after markGrid into the same single cell, so the presented content
                // is drawn over the mark.
                contentGrid.Children.Add(new ContentPresenter());

                frame.Content = contentGrid;
                return frame;
            });
        }

        private object FindStaticResource(string key)
        {
            // When both dictionaries define the key, the page's entry wins.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
