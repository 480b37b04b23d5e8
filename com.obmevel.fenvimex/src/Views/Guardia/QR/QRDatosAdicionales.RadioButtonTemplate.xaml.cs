#pragma warning disable 1591

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;

namespace com.obmevel.fenvimex.Views.Guardia.QR {
    
    
    public partial class QRDatosAdicionales {
        
        /// <summary>
        /// Builds each tipo de acceso RadioButton. It is an 82×82 frame with a 20×20 circle
        /// indicator at the top right, and the button's own content is shown through the
        /// ContentPresenter.
        /// </summary>
        private View CreateTipoVisitaRadioButtonContent() {
            var circulo = new Ellipse {
                Style = (Style)FindStaticResource("EllipseRadioButtonStyle"),
                HeightRequest = 18d,
                HorizontalOptions = LayoutOptions.Center,
                StrokeThickness = 1d,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 18d
            };
            
            var check = new Ellipse {
                Style = (Style)FindStaticResource("EllipseRadioButtonCheckStyle"),
                HeightRequest = 10d,
                HorizontalOptions = LayoutOptions.Center,
                StrokeThickness = 0d,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 10d
            };
            // "Check" is the name registered below in the frame's own scope, so each templated
            // button has its own element under that name.
            if (check.StyleId == null) {
                check.StyleId = "Check";
            }
            
            var indicador = new Grid {
                HeightRequest = 20d,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 20d
            };
            indicador.Children.Add(circulo);
            indicador.Children.Add(check);
            
            var contenido = new Grid {
                Margin = new Thickness(4d),
                WidthRequest = 82d
            };
            contenido.Children.Add(indicador);
            contenido.Children.Add(new ContentPresenter());
            
            var frame = new Frame {
                Padding = new Thickness(0d),
                HasShadow = false,
                HeightRequest = 82d,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 82d,
                Style = (Style)FindStaticResource("FrameRadioButtonTipoVisita"),
                CornerRadius = 5f,
                Content = contenido
            };
            
            // A new scope on every call lets several buttons use the same name without a clash.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            ((INameScope)nameScope).RegisterName("Check", check);
            
            return frame;
        }
        
        /// <summary>
        /// Page resources are searched first, then the application's. It returns null when neither
        /// has the key, and the Style casts then give null.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out object value)) {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            return null;
        }
    }
}

#pragma warning restore 1591
