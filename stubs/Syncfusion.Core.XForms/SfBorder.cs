// Stand-in for Syncfusion.XForms.Border.SfBorder (Syncfusion.Core.XForms package), which no registry here serves:
// a ContentView that holds the border properties the app sets. Created without a valid licence, it is unlicensed.
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    /// <summary>
    /// Unlike Syncfusion's SfBorder, which draws a border with corner radius and shadow around its
    /// content, this stub only stores these values and shows its content as a plain ContentView
    /// would.
    /// </summary>
    public class SfBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Black);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 1d);

        /// <summary>Another name for the border width (Accesos.xaml sets it): setting it sets BorderWidth.</summary>
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(SfBorder), 1d,
                                    propertyChanged: (b, o, n) => ((SfBorder)b).BorderWidth = (double)n);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(SfBorder), false);

        public SfBorder()
        {
            SyncfusionLicenseProvider.ValidateLicense(GetType());
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }
    }
}
