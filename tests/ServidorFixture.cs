using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using com.obmevel.fenvimex.Logic;
using com.obmevel.SharedElementsNetCore.Calculations;
using com.obmevel.SharedElementsNetCore.Containers;
using fenvimex.Host;
using fenvimex.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace fenvimex.Tests
{
    /// <summary>
    /// The phone (HostPlatform on TestData.Folder) and the back-end stand-in on a free loopback port,
    /// started once for the "Servidor" collection; FENVIMEX_SERVIDOR points the app's BusinessLogic at it.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public WebApplication App { get; }
        public Estado Estado { get; }
        public HttpClient Admin { get; }

        public ServidorFixture()
        {
            HostPlatform.Init(TestData.Folder);
            App = Servidor.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });
            App.StartAsync().GetAwaiter().GetResult();
            Estado = App.Services.GetRequiredService<Estado>();
            Admin = new HttpClient { BaseAddress = new Uri(App.Urls.First() + "/") };
            Environment.SetEnvironmentVariable("FENVIMEX_SERVIDOR", Admin.BaseAddress.ToString());
        }

        /// <summary>
        /// The administrator's pre-registration of the device: its validation code.
        /// </summary>
        public async Task<string> PreRegistrar(string idDispositivo)
        {
            var respuesta = await Admin.PostAsJsonAsync("admin/PreRegistrarDispositivo",
                new { IdDispositivo = idDispositivo, DV = CheckDigits.CalculateAlphanumericCheckDigit(idDispositivo, true) });
            respuesta.EnsureSuccessStatusCode();
            return (await respuesta.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("CodigoValidacion").GetString();
        }

        /// <summary>
        /// A new device, pre-registered, registered and logged in, as the registration page does it.
        /// </summary>
        public async Task<(BusinessLogic logica, LoginRequestFirstTimeContainer login)> DispositivoConSesion()
        {
            var logica = new BusinessLogic();
            logica.GuardarIdDispositivoEncriptado(Guid.NewGuid().ToString("N"));
            var registro = await logica.RegistrarDispositivo(new DispositivosContainer
            {
                IdDispositivo = logica.idDispositivo,
                IdDispositivoEnc = logica.idDispositivoEncriptado,
                CodigoValidacion = await PreRegistrar(logica.idDispositivo)
            });
            return (logica, await logica.SendLoginRequest(logica.idDispositivo, registro.InternalObject.InternalObject1));
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("Servidor")]
    public class ServidorCollection : ICollectionFixture<ServidorFixture>
    {
    }
}
