/*
 * Exercises the phone-side BusinessLogic against the test server shared through ServidorFixture:
 * device pre-registration and registration, login and token expiry, the guard roster, QR pass
 * status and the version limits. Most tests begin from DispositivoConSesion, which returns a
 * logged-in logic object and its login answer. The registration test builds its own BusinessLogic
 * with a random id and drives the admin endpoints in order. Where a test changes server state that
 * other tests read, such as the token lifetime, it puts the value back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http.Json;
using com.obmevel.fenvimex.Logic;
using com.obmevel.fenvimex.Network;
using com.obmevel.SharedElementsNetCore.Calculations;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;
using fenvimex.Server;
using Xunit;

namespace fenvimex.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection share one ServidorFixture instance and are not run in
    /// parallel with each other.
    /// </summary>
    [Collection("Servidor")]
    public class BusinessLogicTests
    {
        readonly ServidorFixture servidor;

        public BusinessLogicTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void CheckDigit_CatchesASubstitutionAndASwap()
        {
            // dv is the digit for a 16-character value; changing the last character, or swapping
            // the first two, must each give a different digit.
            string dv = CheckDigits.CalculateAlphanumericCheckDigit("0123456789abcdef", true);
            Assert.NotEqual(dv, CheckDigits.CalculateAlphanumericCheckDigit("0123456789abcdee", true));
            Assert.NotEqual(dv, CheckDigits.CalculateAlphanumericCheckDigit("1023456789abcdef", true));
            // The same input with the flag false is refused with ArgumentException, so the flag is
            // a precondition the call checks.
            Assert.Throws<ArgumentException>(() => CheckDigits.CalculateAlphanumericCheckDigit("0123456789abcdef", false));
        }

        [Fact]
        public async Task RegistrarDispositivo_NeedsPreRegistrationAndItsCodeOnce()
        {
            var logica = new BusinessLogic();
            // A random id is stored first so that idDispositivo and its encrypted form exist
            // before the container is built from them.
            logica.GuardarIdDispositivoEncriptado(Guid.NewGuid().ToString("N"));
            Assert.False(string.IsNullOrEmpty(logica.idDispositivoEncriptado));
            var dispositivo = new DispositivosContainer { IdDispositivo = logica.idDispositivo, IdDispositivoEnc = logica.idDispositivoEncriptado, CodigoValidacion = "0000abcd" };

            // The order of steps matters: an unknown device gets DEVICE_ID_NOT_PREREGISTERED, and
            // a pre-registration whose DV is "-" is refused with 400, which leaves the device
            // unregistered.
            Assert.Equal(GlobalConstants.DEVICE_ID_NOT_PREREGISTERED, (await logica.RegistrarDispositivo(dispositivo)).Res);
            var malDV = await servidor.Admin.PostAsJsonAsync("admin/PreRegistrarDispositivo", new { IdDispositivo = logica.idDispositivo, DV = "-" });
            Assert.Equal(HttpStatusCode.BadRequest, malDV.StatusCode);

            // The real code has eight hex digits, but the container still holds the made-up
            // 0000abcd, so this registration must fail as an invalid code.
            string codigo = await servidor.PreRegistrar(logica.idDispositivo);
            Assert.Matches("^[0-9a-f]{8}$", codigo);
            Assert.Equal(GlobalConstants.DEVICE_VALIDATION_CODE_IS_INVALID, (await logica.RegistrarDispositivo(dispositivo)).Res);

            // The code is sent in upper case, so the comparison must ignore case. On success
            // FRAC01 arrives with a logo, and unit 103 has EstatusMorosidad 1.
            dispositivo.CodigoValidacion = codigo.ToUpperInvariant();
            var registro = await logica.RegistrarDispositivo(dispositivo);
            Assert.Equal(GlobalConstants.OK, registro.Res);
            Assert.False(string.IsNullOrEmpty(registro.InternalObject.InternalObject1));
            var comunidad = registro.InternalObject.InternalObject2["FRAC01"];
            Assert.NotNull(comunidad.LogoImage);
            Assert.Equal(1, comunidad.Propiedades["103"].EstatusMorosidad);

            // The code works only once: repeating the same registration finds no pending
            // pre-registration.
            Assert.Equal(GlobalConstants.DEVICE_ID_PREREGISTRATION_IS_NOT_PENDING, (await logica.RegistrarDispositivo(dispositivo)).Res);
        }

        [Fact]
        public async Task Login_TokenServesUntilItExpiresAndDiesWithTheDevice()
        {
            var (logica, login) = await servidor.DispositivoConSesion();
            Assert.Equal(GlobalConstants.OK, login.ServiceResp.Code);
            Assert.Equal("DISPOSITIVOS_FRAC01", login.Tabla);

            var fechas = await logica.ObtenerFechasMinimasPorFracc();
            Assert.Equal("2024-01-01", fechas.InternalObject.ListaObjetos.Single().NombreFraccionamiento);
            Assert.Equal(3, (await logica.GetListaResidentesPorFraccionamiento("FRAC01")).InternalObject.ListaObjetos.Single().Propiedades.Count);
            Assert.Equal(GlobalConstants.DEVICE_DOESNOT_HAVE_ACCESS_TO_FRACC, (await logica.GetListaResidentesPorFraccionamiento("OTRO")).Res);

            // A zero lifetime makes the next login hand out a token that has already expired. The
            // finally restores the lifetime even if the login throws, so later tests get normal
            // tokens.
            var vigencia = servidor.Estado.VigenciaToken;
            servidor.Estado.VigenciaToken = TimeSpan.Zero;
            try
            {
                await logica.SendLoginRequest(logica.idDispositivo, servidor.Estado.Dispositivos[logica.idDispositivo].Pass);
            }
            finally
            {
                servidor.Estado.VigenciaToken = vigencia;
            }
            // The expired token turns the next call into a 401, surfaced as
            // MobileServiceInvalidOperationException with the response attached.
            var vencido = await Assert.ThrowsAsync<MobileServiceInvalidOperationException>(() => logica.ObtenerFechasMinimasPorFracc());
            Assert.Contains("Unauthorized", vencido.Message);
            Assert.Equal(HttpStatusCode.Unauthorized, vencido.Response.StatusCode);

            // After revocation a fresh login with the stored password is also answered 401, so
            // revocation blocks new sessions as well as the current one.
            await servidor.Admin.PostAsJsonAsync("admin/RevocarDispositivo", new { IdDispositivo = logica.idDispositivo });
            var revocado = await Assert.ThrowsAsync<MobileServiceInvalidOperationException>(() =>
                logica.SendLoginRequest(logica.idDispositivo, servidor.Estado.Dispositivos[logica.idDispositivo].Pass));
            Assert.Equal(HttpStatusCode.Unauthorized, revocado.Response.StatusCode);
        }

        [Fact]
        public async Task Guardias_AddListDeleteUpToFifteen()
        {
            var (logica, login) = await servidor.DispositivoConSesion();
            // The same i always gives the id "g"+i in the session's table, which lets the test
            // send an existing guard again.
            GuardiaContainerResp Guardia(int i) => new GuardiaContainerResp { IdGuardia = "g" + i, Nombre = "Guardia " + i, MiniFotoGuardia = new byte[] { 1, 2 }, Tabla = login.Tabla };

            // A fresh session has no guards yet, so listing them gives NO_DATA_FOUND rather than
            // an empty list.
            Assert.Equal(GlobalConstants.NO_DATA_FOUND, (await logica.CargarDatosGuardias(login.Tabla)).Res);
            for (int i = 0; i < Guardias.MaximoGuardias; i++)
            {
                Assert.Equal(GlobalConstants.OK, (await logica.RegistrarGuardia(Guardia(i))).Res);
            }
            // A 16th new guard is refused, but sending g3 again succeeds: an existing id is
            // updated and does not count against the limit.
            Assert.Equal(GlobalConstants.MAXIMUM_NUMBER_ACTIVE_RECORDS_REACHED, (await logica.RegistrarGuardia(Guardia(15))).Res);
            Assert.Equal(GlobalConstants.OK, (await logica.RegistrarGuardia(Guardia(3))).Res);

            var lista = await logica.CargarDatosGuardias(login.Tabla);
            Assert.Equal(15, lista.InternalObject.Count);
            Assert.Equal("Guardia 3", lista.InternalObject.Single(g => g.IdGuardia == "g3").Nombre);
            // A table other than the session's own gives INVALID_TABLE_VALUE.
            Assert.Equal(GlobalConstants.INVALID_TABLE_VALUE, (await logica.CargarDatosGuardias("OTRA")).Res);

            // Deleting g0 frees a slot: deleting it a second time fails, and g15, refused above,
            // now fits.
            Assert.Equal(GlobalConstants.OK, (await logica.BorrarGuardia("g0", login.Tabla)).Res);
            Assert.Equal(GlobalConstants.ERROR_CANT_DELETE_DATA, (await logica.BorrarGuardia("g0", login.Tabla)).Res);
            Assert.Equal(GlobalConstants.OK, (await logica.RegistrarGuardia(Guardia(15))).Res);
        }

        [Fact]
        public async Task GetQrInfo_ComputesEachStatus()
        {
            var (logica, _) = await servidor.DispositivoConSesion();
            var esperados = new Dictionary<string, int>
            {
                ["QRENC-VIGENTE"] = GlobalConstants.QR_CODE_VIGENTE,
                ["QRENC-VENCIDO"] = GlobalConstants.QR_CODE_VENCIDO,
                ["QRENC-USADO"] = GlobalConstants.QR_CODE_USADO,
                ["QRENC-BORRADO"] = GlobalConstants.QR_CODE_BORRADO,
                ["QRENC-INACTIVO"] = GlobalConstants.QR_CODE_INACTIVO,
                ["QRENC-FUERA-HORARIO"] = GlobalConstants.QR_CODE_FUERA_HORARIO,
                ["QRENC-DUPLICADO"] = GlobalConstants.QR_CODE_FOUND_MULTIPLE_TIMES,
                ["NO-EXISTE"] = GlobalConstants.INVALID_ENCRYPTED_VALUE,
            };
            foreach (var esperado in esperados)
            {
                var res = await logica.GetQrInfo(esperado.Key);
                // Assert.True with a message names the failing key and the status that came back.
                Assert.True(esperado.Value == res.Res, esperado.Key + ": " + res.Res);
                // Every status except INVALID_ENCRYPTED_VALUE must come with a data object.
                Assert.Equal(esperado.Value != GlobalConstants.INVALID_ENCRYPTED_VALUE, res.InternalObject != null);
            }

            var vigente = (await logica.GetQrInfo("QRENC-VIGENTE")).InternalObject;
            Assert.Equal("Casa 101", vigente.NombreCasaAutor);
            // The expiry arrives as text in dd/MM/yyyy H:mm:ss and must lie after the current UTC
            // time.
            var hasta = DateTime.ParseExact(vigente.StrValidoHastaFechaLocal, "dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(hasta > DateTime.UtcNow);
        }

        [Fact]
        public async Task GetMobileVersion_GivesTheLimitsBeforeLogin()
        {
            // A new BusinessLogic with no login can still read the version limits; the single item
            // carries 8.0 in val1 and 1.5 in val2.
            var version = await new BusinessLogic().GetMobileVersion();
            Assert.Equal(GlobalConstants.OK, version.Res);
            var limites = version.InternalObject.ListaContenidoDatos.Single();
            Assert.Equal(("8.0", "1.5"), (limites.val1, limites.val2));
        }
    }
}
