/*
 * XAML page that makes its own view model its binding context and forwards a button click to the
 * view model's update command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateApp : ContentPage
    {
        UpdateAppViewModel viewModel;

        public UpdateApp()
        {
            InitializeComponent();

            viewModel = new UpdateAppViewModel();
            BindingContext = viewModel;

        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Runs the command only when CanExecute allows it for a null parameter.
            if (viewModel != null && viewModel.GetAppUpdatePageCommand.CanExecute(null))
            {
                viewModel.GetAppUpdatePageCommand.Execute(null);
            }
        }
    }
}
