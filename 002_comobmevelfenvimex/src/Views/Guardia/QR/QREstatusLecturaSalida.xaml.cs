using Syncfusion.SfPopupLayout.XForms;
using com.obmevel.peldenoap.CommonElements.Models.ModelRequest;
using com.obmevel.peldenoap.CommonElements.Models.ModelResponse;
using com.obmevel.peldenoap.CommonElements.Models.ModelForPost;
using com.obmevel.peldenoap.CommonElements.Models.ModelForCustomPopUp;
using com.obmevel.peldenoap.CommonElements.Models.ModelForNavigation;
using com.obmevel.peldenoap.CommonElements.Utils;
using com.obmevel.fenvimex.DataService;
using com.obmevel.fenvimex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia.QR
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QREstatusLecturaSalida : ContentPage
	{
        /// <summary>
        /// The view model is created by the XAML binding context, not here.
        /// </summary>
        public QREstatusLecturaSalida()
		{
            InitializeComponent();
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so leaving this exit-scan result
        /// screen only happens through the page's own buttons, such as Cancelar.
        /// </summary>
        protected override bool OnBackButtonPressed() { return true; }
    }
}
