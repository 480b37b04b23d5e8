// Stand-in for ImageCircle.Forms.Plugin.Abstractions.CircleImage (ImageCircle plugin, assembly
// ImageCircle.Forms.Plugin), which no registry here serves: an Image holding the border colour its circle is drawn with.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleImage), Color.White);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
