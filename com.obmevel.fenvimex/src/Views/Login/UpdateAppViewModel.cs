/*
 * Backs an app-update screen: Shell navigation hands it an encoded "appLink" query value,
 * ApplyQueryAttributes decodes and stores it, and GetAppUpdatePageCommand opens that link with the
 * system launcher. IconName raises PropertyChanged so bound views refresh. The query must be
 * applied before the command runs, or AppLink is still unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Login
{
    class UpdateAppViewModel : INotifyPropertyChanged, IQueryAttributable
    {
        ICommand getAppUpdatePageCommand;
        string iconName;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public UpdateAppViewModel()
        {
            this.IconName = "PlayStore.png";
        }

        /// <summary>
        /// The command is built on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand GetAppUpdatePageCommand => getAppUpdatePageCommand ??
           (getAppUpdatePageCommand = new Command(async () => await GetAppUpdatePage()));

        private async Task GetAppUpdatePage()
        {
            await Launcher.OpenAsync(AppLink);
        }

        private string AppLink { get; set; }

        public string IconName
        {
            get => iconName;
            set
            {
                // Equal values return early, so no change notification fires.
                if (iconName == value)
                    return;
                iconName = value;
                OnPropertyChanged();
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            //--Decodificando la url que se recibe
            string _AppLink = System.Web.HttpUtility.UrlDecode(query["appLink"]);
            //--Se actualiza el valor
            if (!string.IsNullOrEmpty(_AppLink))
            {
                this.AppLink = _AppLink;
            }
        }
    }
}
