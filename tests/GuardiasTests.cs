/*
 * Drives the app's guard screens on a simulated phone that is registered against the shared
 * in-process server, and checks both the page text that Execute returns and the server's Estado.
 * EnServidor writes guards straight into the server's record for the device, so the app finds them
 * as if another session had added them. Llenar and TomarFoto replay the form-filling and camera
 * steps of AgregarGuardia. All tests share one server, so each one starts from its own newly
 * registered device rather than from empty server state.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using com.obmevel.SharedElementsNetCore.Containers;
using fenvimex.Host;
using fenvimex.Server;
using Xunit;

namespace fenvimex.Tests
{
    /// <summary>
    /// Joining the "Servidor" collection gives this class the single shared ServidorFixture, and
    /// xUnit does not run it in parallel with the collection's other classes.
    /// </summary>
    [Collection("Servidor")]
    public class GuardiasTests
    {
        readonly ServidorFixture servidor;

        public GuardiasTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// The device's guards as the server keeps them (added meanwhile, as from another session).
        /// </summary>
        Dispositivo EnServidor(Pantalla pantalla, params string[] nombres)
        {
            // The seeding is done while holding the lock on Estado, the same object SesionTests
            // locks, so it is serialized with any other code that locks it.
            lock (servidor.Estado)
            {
                // The app stores its device id under the "fenvimexusr" property, and that id is
                // the key of the server's device record.
                var dispositivo = servidor.Estado.Dispositivos[(string)pantalla.App.Properties["fenvimexusr"]];
                // When no names are given, nothing is added and the call only looks up the live
                // server record, as the check after registering Ana does.
                foreach (string nombre in nombres)
                    dispositivo.Guardias.Add(new GuardiaContainerResp
                    {
                        IdGuardia = Guid.NewGuid().ToString(), Nombre = nombre, ApellidoPaterno = "Paz", ApellidoMaterno = "N/D",
                        Corporacion = "ACME", MiniFotoGuardia = new byte[] { 1 }, Tabla = dispositivo.Tabla
                    });
                // The record returned is the server's own, so later changes to it, such as
                // clearing a photo, change what the server serves.
                return dispositivo;
            }
        }

        /// <summary>
        /// The paternal surname is fixed to "Ruiz", so the list shows a row such as "Ana Ruiz N/D".
        /// </summary>
        static void Llenar(Pantalla pantalla, string nombre)
        {
            pantalla.Execute("escribir EntryNombre " + nombre);
            pantalla.Execute("escribir EntryApellidoPaterno Ruiz");
            pantalla.Execute("escribir EntryApellidoMaterno N/D");
            pantalla.Execute("escribir EntryCorporacion ACME");
        }

        static void TomarFoto(Pantalla pantalla)
        {
            pantalla.Execute("tocar Tomar fotografía");
            Assert.Contains("== ProfileEditPage ==", pantalla.Execute("foto " + Telefono.Foto()));
            Assert.Contains("== AgregarGuardia ==", pantalla.Execute("tocar Aceptar"));
        }

        [Fact]
        public async Task Accesos_ShowsTheFirstGuardOfTheServerOnDuty()
        {
            var pantalla = await Telefono.Registrado(servidor);
            // Eva's mini photo is cleared so the page has a guard without a photo and must show
            // the placeholder.
            EnServidor(pantalla, "Luis", "Eva").Guardias[1].MiniFotoGuardia = null;

            // The restart makes the app load the guards from the server again. Reiniciar disposes
            // the first screen.
            using var otraVez = Telefono.Reiniciar(pantalla);
            string pagina = otraVez.Execute("ver");
            Assert.Contains("== Accesos ==", pagina);
            // The trailing newline makes the check match the whole name line, so "Luis Paz" counts
            // as the guard on duty.
            Assert.Contains("  Luis Paz\n", pagina);
            Assert.Contains("(foto", pagina);
            Assert.Contains("[Cambiar guardia]", pagina);

            // A guard without a photo: the placeholder, not the last guard's photo.
            otraVez.Execute("tocar Cambiar guardia");
            // Luis is already on duty, so the first Activar button on the list belongs to Eva.
            otraVez.Execute("tocar Activar");
            pagina = otraVez.Execute("tocar Regresar");
            Assert.Contains("  Eva Paz\n", pagina);
            Assert.DoesNotContain("(foto", pagina);
        }

        [Fact]
        public async Task AgregarGuardia_WithItsPhotoRegistersTheGuardOnDuty()
        {
            using var pantalla = await Telefono.Registrado(servidor);
            Assert.Contains("== SeleccionarGuardia ==", pantalla.Execute("tocar Activar guardia"));
            pantalla.Execute("tocar Agregar guardia");
            Llenar(pantalla, "Ana");
            Assert.Contains("Favor de tomar su fotografía.", pantalla.Execute("tocar Registrar"));
            pantalla.Execute("responder Ok");

            // A photo that cannot be written is reported, and the guard takes it again.
            var bloqueo = Directory.CreateDirectory(Path.Combine(HostPlatform.DataFolder, "FOTOGUARDIA.jpg"));
            // With a directory occupying the photo's file name, saving the photo fails once the
            // camera returns.
            pantalla.Execute("tocar Tomar fotografía");
            Assert.Contains("Favor de volver a intentarlo", pantalla.Execute("foto " + Telefono.Foto()));
            Assert.Contains("== AgregarGuardia ==", pantalla.Execute("responder Ok"));
            // Removing the directory lets the next photo be written.
            bloqueo.Delete();

            TomarFoto(pantalla);
            // Staying on the page after "Cancelar" keeps the photo.
            pantalla.Execute("tocar Cancelar");
            // Answering "No" declines to leave the page, so the form and its photo stay.
            pantalla.Execute("responder No");
            string lista = pantalla.Execute("tocar Registrar");
            Assert.Contains("fila 1: Ana Ruiz N/D\n    [Activo]", lista);
            // Only Ana is on the server, and both the full photo and the mini photo reached it.
            var guardia = Assert.Single(EnServidor(pantalla).Guardias);
            Assert.NotNull(guardia.FotoGuardia);
            Assert.NotNull(guardia.MiniFotoGuardia);

            string accesos = pantalla.Execute("tocar Regresar");
            Assert.Contains("  Ana Ruiz\n", accesos);
            Assert.Contains("[Cambiar guardia]", accesos);
        }

        [Fact]
        public async Task SeleccionarGuardia_ActivatesAndDeletesButNotTheActiveOne()
        {
            using var pantalla = await Telefono.Registrado(servidor);
            // Luis and Eva are seeded before the list opens, so they appear as rows 1 and 2.
            var dispositivo = EnServidor(pantalla, "Luis", "Eva");
            pantalla.Execute("tocar Activar guardia");
            Assert.Contains("fila 1: Luis Paz N/D\n    [Activo]", pantalla.Execute("tocar Activar"));

            // The first U+E736 image is on Luis's row, and Luis is now active, so the app refuses.
            Assert.Contains("No puede borrar un guardia activo.", pantalla.Execute("tocar imagen U+E736"));
            pantalla.Execute("responder Ok");
            // The only Activar button left is Eva's, in row 2.
            Assert.Contains("fila 2: Eva Paz N/D\n    [Activo]", pantalla.Execute("tocar Activar"));
            // With Eva active, the first U+E736 image now deletes Luis, and Eva moves up to row 1.
            string lista = pantalla.Execute("tocar imagen U+E736");
            Assert.Contains("fila 1: Eva Paz N/D\n    [Activo]", lista);
            Assert.DoesNotContain("Luis", lista);
            // The record held since the seeding shows the deletion reached the server.
            Assert.Equal("Eva", Assert.Single(dispositivo.Guardias).Nombre);

            Assert.Contains("  Eva Paz\n", pantalla.Execute("tocar Regresar"));
        }

        [Fact]
        public async Task AgregarGuardia_FifteenAreTheLimitOnTheServerAndOnTheList()
        {
            using var pantalla = await Telefono.Registrado(servidor);
            // Fourteen guards are seeded before the list opens, so Agregar guardia is still
            // allowed.
            EnServidor(pantalla, "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14");
            pantalla.Execute("tocar Activar guardia");
            pantalla.Execute("tocar Agregar guardia");
            // The fifteenth guard is added after the form has opened, so only the server's count
            // stops the registration.
            EnServidor(pantalla, "15");
            Llenar(pantalla, "Ana");
            TomarFoto(pantalla);
            Assert.Contains("El número máximo de guardias a registrar es de 15.\nFavor de ir a la pantalla anterior", pantalla.Execute("tocar Registrar"));
            pantalla.Execute("responder Ok");

            pantalla.Execute("tocar Cancelar");
            // "Sí" leaves for the list, which still shows the 14 rows it loaded earlier.
            Assert.Contains("fila 14:", pantalla.Execute("responder Sí"));
            pantalla.Execute("tocar Regresar");
            // Cambiar guardia reloads the list, which now has 15 rows, so the list itself refuses
            // to add another.
            Assert.Contains("fila 15:", pantalla.Execute("tocar Cambiar guardia"));
            Assert.Contains("El número máximo de guardias a registrar es de 15.\nFavor de borrar", pantalla.Execute("tocar Agregar guardia"));
        }
    }
}
