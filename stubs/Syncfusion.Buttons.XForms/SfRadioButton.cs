// Stand-in for Syncfusion.XForms.Buttons.SfRadioButton (Syncfusion.Buttons.XForms package), which no registry here
// serves: a view with a text and a checked state that raises StateChanged whenever the state changes. Created
// without a valid licence, it is unlicensed.
using System;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfRadioButton : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfRadioButton), null);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfRadioButton), Color.Default);

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfRadioButton), false, BindingMode.TwoWay,
                                    propertyChanged: (b, o, n) => ((SfRadioButton)b).StateChanged?.Invoke(b, new StateChangedEventArgs((bool?)n)));

        public SfRadioButton()
        {
            SyncfusionLicenseProvider.ValidateLicense(GetType());
        }

        /// <summary>Raised after IsChecked changes, from code, a binding or the host (a tap).</summary>
        public event EventHandler<StateChangedEventArgs> StateChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }
}
