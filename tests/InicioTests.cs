/*
 * Checks how the app starts: registration with a wrong code and then the right one, which lasts
 * across a restart; the pages shown for a missing camera, an old OS and a newer app version; and
 * the camera permission page. The phone for each case comes from Telefono with its own device
 * options. Server-side values that a test changes are put back in a finally block, because the
 * whole collection shares the same Estado.
 */
using System;
using System.Threading.Tasks;
using fenvimex.Host;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class InicioTests
    {
        readonly ServidorFixture servidor;

        public InicioTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task Registro_WrongCodeThenRightOneReachesAccesosAndStaysAfterARestart()
        {
            // A fresh data folder means an unregistered device, so the first page is the
            // registration page.
            using var pantalla = Telefono.Nuevo();
            string pagina = pantalla.Execute("ver");
            Assert.Contains("== RegistrationPage ==", pagina);
            // The administrator pre-registers the id shown on the page and receives the validation
            // code to type.
            string codigo = await servidor.PreRegistrar(Telefono.IdDispositivo(pagina));

            pantalla.Execute("escribir EntryCodigoValidacion 0000abcd");
            string alerta = pantalla.Execute("tocar Registrar el dispositivo");
            Assert.Contains("El código de validación no es correcto", alerta);
            // Dismissing the alert keeps the user on the registration page, where they can try
            // again.
            Assert.Contains("== RegistrationPage ==", pantalla.Execute("responder Ok"));

            pantalla.Execute("escribir EntryCodigoValidacion " + codigo);
            pagina = pantalla.Execute("tocar Registrar el dispositivo");
            Assert.Contains("== Accesos ==", pagina);

            // Reiniciar keeps the data folder, so the registration must persist and the app opens
            // on Accesos.
            using var otraVez = Telefono.Reiniciar(pantalla);
            Assert.Contains("== Accesos ==", otraVez.Execute("ver"));
        }

        [Fact]
        public void Inicio_NoCameraOldOSAndNewerAppEachHaveTheirPage()
        {
            using (var pantalla = Telefono.Nuevo(new DeviceOptions { NoCamera = true }))
                Assert.Contains("== NoCameraPage ==", pantalla.Execute("ver"));
            // A failed check clears the cached limits, so the next start asks the server again.
            using (var pantalla = Telefono.Nuevo(new DeviceOptions { OsVersion = new Version(7, 1) }))
                Assert.Contains("== UpdateOS ==", pantalla.Execute("ver"));

            // The previous value is saved so the finally block can restore it for the other tests.
            string ultima = servidor.Estado.Version.UltimaVersionApp;
            servidor.Estado.Version.UltimaVersionApp = "1.6";
            try
            {
                using var pantalla = Telefono.Nuevo();
                Assert.Contains("== UpdateApp ==", pantalla.Execute("ver"));
                // The store image opens the store link that the server's version data provides.
                Assert.Contains("* Enlace abierto: " + servidor.Estado.Version.LigaTienda, pantalla.Execute("tocar imagen PlayStore.png"));
            }
            finally
            {
                servidor.Estado.Version.UltimaVersionApp = ultima;
            }
        }

        [Fact]
        public async Task CamaraDenegada_ValidarPermisoOpensTheSettingsUntilGranted()
        {
            // Registering first makes the permission check the only gate left. Reiniciar disposes
            // this screen.
            var registrado = await Telefono.Registrado(servidor);
            using var pantalla = Telefono.Reiniciar(registrado, new DeviceOptions { PermissionsDenied = true });
            Assert.Contains("== CameraAccessPage ==", pantalla.Execute("ver"));
            Assert.Contains("* Se abrió la configuración de la aplicación", pantalla.Execute("tocar Validar permiso"));

            // Once permission is granted, Validar permiso goes on to Accesos instead of the
            // settings.
            pantalla.Execute("permitir");
            Assert.Contains("== Accesos ==", pantalla.Execute("tocar Validar permiso"));
        }
    }
}
