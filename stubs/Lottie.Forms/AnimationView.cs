// Stand-in for Lottie.Forms.AnimationView, AnimationSource and RepeatMode (Lottie.Forms package), which no registry
// here serves: a view holding the properties set on it. An animation given as an embedded resource
// ("resource://<path>?assembly=<assembly>") is read from that assembly, as "<assembly>.<path>"; when it is missing the
// view stays a blank placeholder.
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// Only EmbeddedResource is declared in this stub, while the Lottie.Forms enum also names other
    /// sources, such as an asset, a URL, JSON text or a stream.
    /// </summary>
    public enum AnimationSource
    {
        EmbeddedResource
    }

    /// <summary>
    /// Only Reverse is declared in this stub; Lottie.Forms also offers Restart.
    /// </summary>
    public enum RepeatMode
    {
        Reverse
    }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView), null, propertyChanged: Cargar);

        public static readonly BindableProperty AnimationSourceProperty =
            BindableProperty.Create(nameof(AnimationSource), typeof(AnimationSource), typeof(AnimationView), AnimationSource.EmbeddedResource, propertyChanged: Cargar);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), true, propertyChanged: Cargar);

        /// <summary>
        /// RepeatCount, RepeatMode and Speed are only stored in this stub and change nothing,
        /// whereas in Lottie.Forms they drive playback.
        /// </summary>
        public static readonly BindableProperty RepeatCountProperty =
            BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);

        public static readonly BindableProperty RepeatModeProperty =
            BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Reverse);

        public static readonly BindableProperty SpeedProperty =
            BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);

        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource
        {
            get => (AnimationSource)GetValue(AnimationSourceProperty);
            set => SetValue(AnimationSourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public int RepeatCount
        {
            get => (int)GetValue(RepeatCountProperty);
            set => SetValue(RepeatCountProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        public float Speed
        {
            get => (float)GetValue(SpeedProperty);
            set => SetValue(SpeedProperty, value);
        }

        /// <summary>The animation's JSON as read from its resource; null while it is a blank placeholder.</summary>
        public string AnimationJson { get; private set; }

        /// <summary>True while a read animation plays (AutoPlay starts it).</summary>
        public bool IsAnimating { get; private set; }

        private static void Cargar(BindableObject bindable, object oldValue, object newValue)
        {
            var vista = (AnimationView)bindable;
            vista.AnimationJson = vista.Animation is string nombre ? LeerRecurso(nombre) : null;
            // Nothing is drawn or played here: IsAnimating only follows AutoPlay and a successful
            // read, unlike Lottie.Forms, where a native view plays the animation.
            vista.IsAnimating = vista.AutoPlay && vista.AnimationJson != null;
        }

        private static string LeerRecurso(string nombre)
        {
            const string prefijo = "resource://", separador = "?assembly=";
            int posicion = nombre.IndexOf(separador, StringComparison.Ordinal);
            if (!nombre.StartsWith(prefijo, StringComparison.Ordinal) || posicion < 0)
            {
                return null;
            }
            string ensamblado = nombre.Substring(posicion + separador.Length);
            string ruta = nombre.Substring(prefijo.Length, posicion - prefijo.Length);
            try
            {
                using (var flujo = Assembly.Load(new AssemblyName(ensamblado)).GetManifestResourceStream(ensamblado + "." + ruta))
                {
                    return flujo == null ? null : new StreamReader(flujo).ReadToEnd();
                }
            }
            catch (IOException)
            {
                // The assembly named is not there: the view stays blank.
                return null;
            }
        }
    }
}
