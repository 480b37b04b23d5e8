// Stand-in for the Android head's launcher activity: switches the phone on with the options given,
// starts the app (the head's LoadApplication) and puts the phone's text screen on the console.
using System;
using System.Globalization;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace fenvimex.Host
{
    public static class Program
    {
        const string Uso =
            "Uso: fenvimex.Host [--datos CARPETA] [--sin-red] [--sin-camara] [--sin-permisos] [--os VERSION]\n" +
            "                   [--modelo MODELO] [--ubicacion LAT,LON|ninguna] [--foto ARCHIVO] [--qr ARCHIVO.png]";

        static int Main(string[] args)
        {
            return Run(args, () => new com.obmevel.fenvimex.App(), Console.In, Console.Out);
        }

        /// <summary>
        /// Parses the options, switches the phone on, starts the app and runs the text screen on the
        /// given reader and writer until "salir" or the end of the input.
        /// </summary>
        public static int Run(string[] args, Func<Application> crearApp, TextReader entrada, TextWriter salida)
        {
            var opciones = new DeviceOptions();
            string datos = "fenvimex-datos";
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--datos": datos = args[++i]; break;
                        case "--sin-red": opciones.NoNetwork = true; break;
                        case "--sin-camara": opciones.NoCamera = true; break;
                        case "--sin-permisos": opciones.PermissionsDenied = true; break;
                        case "--os": opciones.OsVersion = Version.Parse(args[++i]); break;
                        case "--modelo": opciones.Model = args[++i]; break;
                        case "--ubicacion": opciones.Location = Ubicacion(args[++i]); break;
                        case "--foto": opciones.CameraPicture = Path.GetFullPath(args[++i]); break;
                        case "--qr": opciones.ScannerPicture = Path.GetFullPath(args[++i]); break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception)
            {
                salida.WriteLine(Uso);
                return 2;
            }

            datos = Path.GetFullPath(datos);
            // The app's SQLite file follows LocalApplicationData, which is XDG_DATA_HOME on Linux.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_DATA_HOME")))
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", datos);
            HostPlatform.Init(datos, opciones);
            Pantalla pantalla;
            try
            {
                pantalla = new Pantalla(crearApp);
            }
            catch (Exception e)
            {
                salida.WriteLine("La aplicación no arrancó: " + e);
                return 1;
            }
            using (pantalla)
            {
                salida.WriteLine(pantalla.Execute("ver"));
                bool interactiva = entrada == Console.In && !Console.IsInputRedirected;
                while (!pantalla.Terminada)
                {
                    if (interactiva)
                        salida.Write("> ");
                    string linea = entrada.ReadLine();
                    if (linea == null)
                        break;
                    salida.WriteLine(pantalla.Execute(linea));
                }
            }
            return 0;
        }

        static Location Ubicacion(string texto)
        {
            if (texto == "ninguna")
                return null;
            string[] partes = texto.Split(',');
            return new Location(double.Parse(partes[0], CultureInfo.InvariantCulture), double.Parse(partes[1], CultureInfo.InvariantCulture));
        }
    }
}
