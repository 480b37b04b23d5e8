// Stand-in for the back-end web service: start-up.
using Microsoft.AspNetCore.Http.Json;

namespace fenvimex.Server
{
    /// <summary>
    /// Stand-in for the back-end web service: the calls the app makes (see BusinessLogic), with its
    /// state in memory, seeded from seed.json. Listens on --urls, else http://127.0.0.1:5080.
    /// </summary>
    public static class Servidor
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server, not started: tests start it on 127.0.0.1:0 and read the state as
        /// app.Services.GetRequiredService&lt;Estado&gt;(). Each group of calls maps itself from its
        /// own static class.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            // JSON names are the property names, as the app's Newtonsoft reads and writes them.
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var estado = Estado.Cargar(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            if (int.TryParse(builder.Configuration["VigenciaTokenSegundos"], out int segundos))
            {
                estado.VigenciaToken = TimeSpan.FromSeconds(segundos);
            }
            builder.Services.AddSingleton(estado);

            var app = builder.Build();
            Dispositivos.Map(app, estado);
            Guardias.Map(app, estado);
            CodigosQR.Map(app, estado);
            Accesos.Map(app, estado);
            Bitacora.Map(app, estado);
            return app;
        }
    }
}
