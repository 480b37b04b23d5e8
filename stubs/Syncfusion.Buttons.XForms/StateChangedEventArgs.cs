// Stand-in for Syncfusion.XForms.Buttons.StateChangedEventArgs (Syncfusion.Buttons.XForms package), which no registry
// here serves: the new checked state of an SfRadioButton.
using System;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked)
        {
            IsChecked = isChecked;
        }

        public bool? IsChecked { get; }
    }
}
