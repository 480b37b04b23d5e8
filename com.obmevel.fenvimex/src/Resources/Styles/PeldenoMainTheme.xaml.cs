/*
 * Code-behind for a XAML resource dictionary that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms.Internals;

namespace com.obmevel.fenvimex.Resources.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeldenoMainTheme : ResourceDictionary
    {
        public PeldenoMainTheme()
        {
            // Loads the resources declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
