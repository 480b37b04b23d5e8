// Stand-in for Syncfusion.XForms.PopupLayout.SfPopupLayout (Syncfusion.SfPopupLayout.XForms package), which no
// registry here serves: a ContentView whose PopupView opens over its Content. Show/IsOpen open and close it; the
// pop-up's content and footer come from their templates and share the layout's BindingContext; closing raises
// Closing, whose Cancel keeps it open. Created without a valid licence, it is unlicensed.
using System;
using System.ComponentModel;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public class SfPopupLayout : ContentView
    {
        private PopupView popupView;
        private bool isOpen;

        public SfPopupLayout()
        {
            SyncfusionLicenseProvider.ValidateLicense(GetType());
            PopupView = new PopupView();
        }

        /// <summary>Raised before the pop-up closes; setting Cancel keeps it open.</summary>
        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>Kept as set: when true, a tap outside the pop-up does not close it.</summary>
        public bool StaysOpen { get; set; }

        /// <summary>The pop-up; it takes the layout's BindingContext.</summary>
        public PopupView PopupView
        {
            get => popupView;
            set
            {
                popupView = value;
                popupView.Parent = this;
            }
        }

        /// <summary>
        /// True while the pop-up is shown. Setting true builds its views from the templates; setting false raises
        /// Closing and, unless cancelled, closes it.
        /// </summary>
        public bool IsOpen
        {
            get => isOpen;
            set
            {
                if (value == isOpen)
                {
                    return;
                }
                if (!value)
                {
                    var args = new CancelEventArgs();
                    Closing?.Invoke(this, args);
                    if (args.Cancel)
                    {
                        return;
                    }
                }
                else
                {
                    PopupView.CrearVistas();
                }
                isOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Opens the pop-up (full screen or at its requested size; the host draws it the same way).</summary>
        public void Show(bool isFullScreen)
        {
            IsOpen = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(PopupView, BindingContext);
        }
    }
}
