/*
 * Sets up the Xamarin.Forms app by registering the Syncfusion license, loading the XAML components
 * and showing AppShell as the main page. It hands every caller one lazily created BusinessLogic,
 * and passes the resume event on to the current shell page when that page implements
 * ICallOnResume.
 */
using Syncfusion.Licensing;
using com.obmevel.fenvimex.Interfaces;
using com.obmevel.fenvimex.Logic;
using com.obmevel.fenvimex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex
{
    public partial class App : Application
    {
        public static double ScreenWidth;
        public static double ScreenHeight;

        private BusinessLogic bLogic;
        private object controlObj;

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            // GetBusinessLogic locks on this object, so it must exist before that method is
            // called.
            this.controlObj = new object();
            InitializeComponent();

            MainPage = new AppShell();
        }

        public BusinessLogic GetBusinessLogic()
        {
            // The null check runs both before and inside the lock, so concurrent first callers
            // create only one BusinessLogic and later calls skip the lock.
            if (this.bLogic == null)
            {
                lock (this.controlObj)
                {
                    if (this.bLogic == null)
                    {
                        this.bLogic = new BusinessLogic();
                    }
                }
            }

            return this.bLogic;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // The cast yields null if the current shell isn't an AppShell, and then nothing is
            // called.
            AppShell shell = Shell.Current as AppShell;
            if ((shell != null) && (shell.CurrentPage != null) && (shell.CurrentPage is ICallOnResume) )
            {
                ((ICallOnResume)shell.CurrentPage).CallOnResume();
            }
        }
    }
}
