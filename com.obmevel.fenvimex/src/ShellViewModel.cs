/*
 * Exposes a command whose execution raises the ModificarShellItems event for any attached
 * subscribers.
 */
using System;
using com.obmevel.fenvimex.Models;
using Xamarin.Forms;

namespace com.obmevel.fenvimex
{
    /// <summary>
    ///     Propiedades y comandos para la página maestra
    /// </summary>
    internal class ShellViewModel : ItemViewModelParent
    {
        public EventHandler<EventArgs> ModificarShellItems;
        private System.Windows.Input.ICommand setModificarOpcionesShell;

        /// <summary>
        /// Built on first read and cached, so later reads return the same Command.
        /// </summary>
        public System.Windows.Input.ICommand SetModificarOpcionesShellCommand => setModificarOpcionesShell ?? (setModificarOpcionesShell = new Command(() =>
        {
            SetModificarOpcionesShell();
        }));

        private void SetModificarOpcionesShell()
        {
            // Does nothing without handlers; handlers receive null event arguments.
            ModificarShellItems?.Invoke(this, null);
        }
    }
}
