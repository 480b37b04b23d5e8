/*
 * Checks how the app handles sessions against the shared server: an expired token is renewed
 * without any alert, a new login with different permissions makes the call fail, a revoked device
 * is sent back to registration, and an offline QR status loads again on resume. Expirar sets every
 * session of the device to expire now by replacing each session record, using the record's with
 * expression. Each test changes the server only for its own newly registered device.
 */
using System;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using com.obmevel.SharedElementsNetCore.Containers;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class SesionTests
    {
        readonly ServidorFixture servidor;

        public SesionTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task Sesion_AnExpiredTokenIsRenewedWithoutTheUserNoticing()
        {
            using var pantalla = await Telefono.Registrado(servidor);
            // This is the device id the app stores, which the server uses as the device's key.
            string id = (string)pantalla.App.Properties["fenvimexusr"];
            var dispositivo = servidor.Estado.Dispositivos[id];
            // ToList takes a snapshot of the matching sessions first, so the loop writes into
            // Sesiones without iterating it at the same time.
            void Expirar()
            {
                lock (servidor.Estado)
                    foreach (var sesion in servidor.Estado.Sesiones.Where(s => s.Value.IdDispositivo == id).ToList())
                        servidor.Estado.Sesiones[sesion.Key] = sesion.Value with { ExpiraUtc = DateTime.UtcNow };
            }
            // A guard on duty gives Accesos a name to show, which proves the data loaded with the
            // renewed token.
            lock (servidor.Estado)
                dispositivo.Guardias.Add(new GuardiaContainerResp { IdGuardia = "g-sesion", Nombre = "Tomás", MiniFotoGuardia = new byte[] { 1 }, Tabla = dispositivo.Tabla });
            Expirar();

            pantalla.Execute("tocar Configuración");
            // Returning to Accesos makes a server call with the expired token.
            string pagina = pantalla.Execute("tocar Accesos");
            Assert.Contains("Tomás", pagina);
            Assert.DoesNotContain("Alerta", pagina);

            // A new login that brings other permissions ends the call with an error.
            dispositivo.PermisosPantallas = 3;
            // Expiring the session again forces a new login, and that login now brings the changed
            // permissions.
            Expirar();
            Assert.Contains("No se pudo leer la información", pantalla.Execute("tocar Bitácora"));
        }

        [Fact]
        public async Task Sesion_ARevokedDeviceIsSignedOutToRegistration()
        {
            using var pantalla = await Telefono.Registrado(servidor);
            string id = (string)pantalla.App.Properties["fenvimexusr"];
            (await servidor.Admin.PostAsJsonAsync("admin/RevocarDispositivo", new { IdDispositivo = id })).EnsureSuccessStatusCode();

            pantalla.Execute("tocar Configuración");
            Assert.Contains("Este dispositivo ya no está autorizado", pantalla.Execute("tocar Accesos"));
            string pagina = pantalla.Execute("responder Ok");
            Assert.Contains("== RegistrationPage ==", pagina);
            // The device id is shown in groups of eight characters, so the old id's first group
            // must be gone from the page.
            Assert.DoesNotContain(id.Substring(0, 8), pagina);
        }

        [Fact]
        public async Task Reanudar_TheQRStatusWithoutNetworkLoadsAgainOnResume()
        {
            using var pantalla = await Telefono.Registrado(servidor);
            lock (servidor.Estado)
            {
                var dispositivo = servidor.Estado.Dispositivos[(string)pantalla.App.Properties["fenvimexusr"]];
                dispositivo.Guardias.Add(new GuardiaContainerResp { IdGuardia = "g-reanudar", Nombre = "Tomás", MiniFotoGuardia = new byte[] { 1 }, Tabla = dispositivo.Tabla });
            }
            pantalla.Execute("tocar Configuración");
            pantalla.Execute("tocar Accesos");
            pantalla.Execute("tocar Registrar Entrada");

            // "red" toggles the network. The finally block toggles it back so later steps are
            // online.
            pantalla.Execute("red");
            try
            {
                Assert.Contains("Sin conexión", pantalla.Execute("escanear " + Telefono.QR("QRENC-VIGENTE")));
            }
            finally
            {
                pantalla.Execute("red");
            }
            // After resuming with the network back, the status of the pass scanned offline loads
            // again.
            string pagina = pantalla.Execute("reanudar");
            // The pass is valid: once loaded, the status page goes on to the visitor's data.
            Assert.Contains("== QRDatosAdicionales ==", pagina);
            Assert.Contains("Laura Gómez Ruiz", pagina);
        }
    }
}
