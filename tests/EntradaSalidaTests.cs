/*
 * Takes a guard's phone through entry and exit registration, both with a QR pass and by hand, and
 * then reads the last row of the server's Bitacora to see what was stored. Each test starts from
 * Telefono.ConGuardia, scans a pass built by Telefono.QR or skips the scan, answers the alert that
 * lists missing fields, and takes photos with Telefono.Fotografiar. It then taps the register
 * button. The test that changes a shared pass puts its key and use count back in a finally block.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class EntradaSalidaTests
    {
        readonly ServidorFixture servidor;

        public EntradaSalidaTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task EntradaQR_ByCarAsksForTheMandatoryFieldsThenSavesAndKeepsTheAccessTypeAcrossThePhoto()
        {
            using var pantalla = await Telefono.ConGuardia(servidor);
            pantalla.Execute("tocar Registrar Entrada");
            Assert.Contains("Laura Gómez Ruiz", pantalla.Execute("escanear " + Telefono.QR("QRENC-VIGENTE")));
            pantalla.Execute("cambiar Vehicular");
            // Choosing Vehicular makes the ID photo and the card number required, and the first
            // tap lists them in an alert instead of saving.
            Assert.Contains("Fotografía Id credencial\nNúmero tarjetón", pantalla.Execute("tocar Registrar entrada"));
            pantalla.Execute("responder Ok");

            Telefono.Fotografiar(pantalla, "ButtonFotoIdVehiculo");
            // The plates are typed in lower case and stored as ABC123, so the field upper-cases
            // its text.
            pantalla.Execute("escribir Placas abc123");
            pantalla.Execute("elegir Color Rojo");
            pantalla.Execute("escribir \"Número tarjetón\" T12");
            Assert.Contains("Entrada registrada", pantalla.Execute("tocar Registrar entrada"));
            // After the success alert the app returns to the Accesos page.
            Assert.Contains("== Accesos ==", pantalla.Execute("responder Ok"));

            // The record carries the guard on duty's name and a photo code, and the Vehicular
            // choice is stored as VEHICULO.
            var registro = servidor.Estado.Bitacora.Last();
            Assert.Equal(("ENTRADA", "QR", "VEHICULO", "ABC123", "Rojo", "T12"),
                (registro.CategoriaAcceso, registro.ModoRegistro, registro.TipoAccesoVisitante, registro.Placas, registro.ColorVehiculo, registro.NumTarjeton));
            Assert.Equal("Juan Pérez López", registro.NombreGuardia);
            Assert.NotNull(registro.CodigoFotografias);
        }

        [Theory]
        [InlineData("QRENC-VENCIDO", "QR Expirado")]
        [InlineData("QRENC-FUERA-HORARIO", "QR Fuera de horario")]
        [InlineData("QRENC-MOROSO", "La propiedad presenta morosidad")]
        public async Task EntradaQR_APassWithAWarningEntersWhenTheGuardAllowsIt(string qrEnc, string aviso)
        {
            using var pantalla = await Telefono.ConGuardia(servidor);
            pantalla.Execute("tocar Registrar Entrada");
            Assert.Contains(aviso, pantalla.Execute("escanear " + Telefono.QR(qrEnc)));
            Assert.Contains("== QRDatosAdicionales ==", pantalla.Execute("tocar Permitir acceso"));
            pantalla.Execute("cambiar Peatonal");
            Telefono.Fotografiar(pantalla, "ButtonFotoIdPeatonal");
            Assert.Contains("Entrada registrada", pantalla.Execute("tocar Registrar entrada"));
            Assert.Equal(("ENTRADA", "QR"), (servidor.Estado.Bitacora.Last().CategoriaAcceso, servidor.Estado.Bitacora.Last().ModoRegistro));
        }

        [Fact]
        public async Task EntradaQR_ASingleUsePassCannotEnterTwice()
        {
            using var pantalla = await Telefono.ConGuardia(servidor);
            var invitacion = servidor.Estado.Invitaciones.Single(i => i.QR == "QR-UNA-VEZ");
            try
            {
                // The pass's key, with characters that a query string reserves, reaches the data page whole.
                invitacion.QR = "QR+UNA/VEZ=&";
                // The first pass enters normally. On the second, the scan warns that the pass was
                // used, the guard allows it anyway, and the save is refused, so Usos stays at 1.
                for (int vez = 1; vez <= 2; vez++)
                {
                    pantalla.Execute("tocar Registrar Entrada");
                    string estado = pantalla.Execute("escanear " + Telefono.QR("QRENC-UNA-VEZ"));
                    if (vez == 2)
                    {
                        Assert.Contains("QR Usado previamente", estado);
                        pantalla.Execute("tocar Permitir acceso");
                    }
                    pantalla.Execute("cambiar Peatonal");
                    Telefono.Fotografiar(pantalla, "ButtonFotoIdPeatonal");
                    Assert.Contains(vez == 1 ? "Entrada registrada" : "No se pudo registrar el acceso con este código QR", pantalla.Execute("tocar Registrar entrada"));
                    pantalla.Execute("responder Ok");
                }
                Assert.Equal(1, invitacion.Usos);
            }
            finally
            {
                invitacion.Usos = 0;
                invitacion.QR = "QR-UNA-VEZ";
            }
        }

        [Fact]
        public async Task EntradaManual_AnUnknownCodeIsRefusedThenTheEntryIsCapturedForTwoUnits()
        {
            using var pantalla = await Telefono.ConGuardia(servidor);
            pantalla.Execute("tocar Registrar Entrada");
            // An unknown code can only go on by hand: Permitir acceso asks about a manual entry,
            // and Sí opens a unit list that marks 103 as in arrears.
            Assert.Contains("QR inexistente", pantalla.Execute("escanear " + Telefono.QR("QRENC-DESCONOCIDO")));
            Assert.Contains("de forma manual", pantalla.Execute("tocar Permitir acceso"));
            Assert.Contains("Casa 103 ->Morosidad<-", pantalla.Execute("responder Sí"));

            // Two units are picked; the record joins their names with ", " and without the arrears
            // mark.
            pantalla.Execute("elegir \"Propiedad a visitar\" Casa 101");
            pantalla.Execute("elegir \"Propiedad a visitar\" Casa 103 ->Morosidad<-");
            pantalla.Execute("escribir \"Nombre visitante\" Mario Ruiz");
            pantalla.Execute("cambiar Proveedor");
            Telefono.Fotografiar(pantalla, "ButtonFotoIdPeatonal");
            Assert.Contains("Entrada registrada", pantalla.Execute("tocar Registrar entrada"));

            var registro = servidor.Estado.Bitacora.Last();
            Assert.Equal(("MANUAL", "Mario Ruiz", "PROVEEDOR", "Casa 101, Casa 103"),
                (registro.ModoRegistro, registro.NombreVisitante, registro.CodTipoVisitante, registro.NombreCasa));
        }

        [Fact]
        public async Task SalidaQR_AsksForTheCardNumberByCarThenSaves()
        {
            using var pantalla = await Telefono.ConGuardia(servidor);
            pantalla.Execute("tocar Registrar Salida");
            // On exit a current pass goes straight to the extra-data page, with no warning step.
            Assert.Contains("== QRDatosSalidaAdicionales ==", pantalla.Execute("escanear " + Telefono.QR("QRENC-VIGENTE")));
            pantalla.Execute("cambiar Vehicular");
            Assert.Contains("obligatorios:\nNúmero tarjetón", pantalla.Execute("tocar Registrar salida"));
            pantalla.Execute("responder Ok");
            // Pasted in lower case with a rejected character inside: upper case, without it, and no endless loop.
            Assert.True(Task.Run(() => pantalla.Execute("escribir \"Número tarjetón\" t1#2")).Wait(30000));
            Assert.Contains("Salida registrada", pantalla.Execute("tocar Registrar salida"));

            var registro = servidor.Estado.Bitacora.Last();
            Assert.Equal(("SALIDA", "QR", "Laura Gómez Ruiz", "T12"), (registro.CategoriaAcceso, registro.ModoRegistro, registro.NombreVisitante, registro.NumTarjeton));
        }

        [Fact]
        public async Task SalidaManual_TheVisitorNameTurnedMandatoryInTheSettingsIsAskedForThenSaves()
        {
            using var pantalla = await Telefono.ConGuardia(servidor);
            pantalla.Execute("tocar Configuración");
            // Turning Nombre visitante on in the settings adds it to the required fields for an
            // exit by car, ahead of the card number.
            pantalla.Execute("cambiar Vehicular - Nombre visitante");
            pantalla.Execute("tocar Accesos");
            pantalla.Execute("tocar Registrar Salida");
            // Omitir QR leads to the exit form without a scan, so the record is MANUAL.
            pantalla.Execute("tocar Omitir QR");
            pantalla.Execute("cambiar Vehicular");
            Assert.Contains("obligatorios:\nNombre visitante\nNúmero tarjetón", pantalla.Execute("tocar Registrar salida"));
            pantalla.Execute("responder Ok");
            pantalla.Execute("escribir \"Nombre visitante\" Ana Díaz");
            pantalla.Execute("escribir \"Número tarjetón\" T7");
            Assert.Contains("Salida registrada", pantalla.Execute("tocar Registrar salida"));

            var registro = servidor.Estado.Bitacora.Last();
            Assert.Equal(("SALIDA", "MANUAL", "Ana Díaz", "T7"), (registro.CategoriaAcceso, registro.ModoRegistro, registro.NombreVisitante, registro.NumTarjeton));
        }
    }
}
