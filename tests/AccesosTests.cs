using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class AccesosTests
    {
        readonly ServidorFixture servidor;

        public AccesosTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task RegistrarAcceso_ValidatesStoresAndSpendsASingleUsePass()
        {
            var (logica, login) = await servidor.DispositivoConSesion();
            var utc = DateTime.UtcNow.AddSeconds(-DateTime.UtcNow.Second);
            var manual = new AccesoManualContainer
            {
                ClaveFracc = "FRAC01",
                TipoAccesoVisitante = "VEHICULO",
                FechaAccesoUTC = utc.ToString("dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture),
                ClavePropiedadesVisitar = new Dictionary<int, string> { { 999, "Casa 999" } },
                Placas = new string('X', 16)
            };
            Assert.Equal(GlobalConstants.INVALID_TIPO_ACCESO, (await logica.RegistrarAcceso(login.Tabla, "PASO", null, manual)).Res);
            Assert.Equal(GlobalConstants.INVALID_CLAVE_CASA, (await logica.RegistrarAcceso(login.Tabla, "ENTRADA", null, manual)).Res);
            manual.ClavePropiedadesVisitar = new Dictionary<int, string> { { 101, null } };
            Assert.Equal(GlobalConstants.INVALID_LICENCE_PLATES, (await logica.RegistrarAcceso(login.Tabla, "ENTRADA", null, manual)).Res);

            manual.Placas = "ABC123";
            manual.ResizedImageArrayPlacas = new byte[] { 1, 2, 3 };
            var guardado = await logica.RegistrarAcceso(login.Tabla, "ENTRADA", null, manual);
            Assert.Equal(GlobalConstants.OK, guardado.Res);
            var registro = servidor.Estado.Bitacora.Single(r => r.IDRegistro == guardado.InternalObject);
            Assert.Equal(("ENTRADA", "MANUAL", "Casa 101"), (registro.CategoriaAcceso, registro.ModoRegistro, registro.NombreCasa));
            Assert.Equal(utc.AddHours(-6).ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture), registro.FechaLocal + " " + registro.HoraLocal);
            Assert.False(string.IsNullOrEmpty(registro.CodigoFotografias));

            var pase = (await logica.GetQrInfo("QRENC-UNA-VEZ")).InternalObject;
            pase.FechaAccesoUTC = manual.FechaAccesoUTC;
            var invitacion = servidor.Estado.Invitaciones.Single(i => i.QR == pase.QR);
            try
            {
                Assert.Equal(GlobalConstants.OK, (await logica.RegistrarAcceso(login.Tabla, "ENTRADA", pase, null)).Res);
                Assert.Equal(GlobalConstants.QR_CODE_USADO, (await logica.GetQrInfo("QRENC-UNA-VEZ")).Res);
                Assert.Equal(GlobalConstants.CANNOT_REGISTER_QR_ENTRANCE, (await logica.RegistrarAcceso(login.Tabla, "ENTRADA", pase, null)).Res);
                Assert.Equal(GlobalConstants.OK, (await logica.RegistrarAcceso(login.Tabla, "SALIDA", pase, null)).Res);
                Assert.Equal(("SALIDA", "QR", "Casa 102"), (servidor.Estado.Bitacora.Last().CategoriaAcceso, servidor.Estado.Bitacora.Last().ModoRegistro, servidor.Estado.Bitacora.Last().NombreCasa));
            }
            finally
            {
                invitacion.Usos = 0;
            }
        }
    }
}
