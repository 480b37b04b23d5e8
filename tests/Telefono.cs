using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using com.obmevel.fenvimex;
using fenvimex.Host;
using SkiaSharp;

namespace fenvimex.Tests
{
    /// <summary>
    /// A phone for the tests that run the app as the program joins it: the host's platform on a fresh
    /// data folder (a new device) and the app started on the host's screen.
    /// </summary>
    static class Telefono
    {
        public static Pantalla Nuevo(DeviceOptions opciones = null)
        {
            HostPlatform.Init(Path.Combine(TestData.Folder, Guid.NewGuid().ToString("N")), opciones);
            return new Pantalla(() => new App());
        }

        /// <summary>
        /// The same device switched off and on again: its data folder stays, the app starts anew.
        /// </summary>
        public static Pantalla Reiniciar(Pantalla pantalla, DeviceOptions opciones = null)
        {
            pantalla.Dispose();
            HostPlatform.Init(HostPlatform.DataFolder, opciones);
            return new Pantalla(() => new App());
        }

        /// <summary>
        /// The device id the registration page shows, its four groups joined.
        /// </summary>
        public static string IdDispositivo(string pagina) =>
            string.Concat(Regex.Matches(pagina, @"^\s*([0-9a-f]{8})\s*$", RegexOptions.Multiline).Select(m => m.Groups[1].Value));

        /// <summary>
        /// A small picture file for the camera to see.
        /// </summary>
        public static string Foto()
        {
            string archivo = Path.Combine(TestData.Folder, "foto.png");
            using var imagen = new SKBitmap(64, 48);
            imagen.Erase(SKColors.SkyBlue);
            using var datos = imagen.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(archivo, datos.ToArray());
            return archivo;
        }

        /// <summary>
        /// A QR picture file holding the text given, for the scanner to see.
        /// </summary>
        public static string QR(string texto)
        {
            string archivo = Path.Combine(TestData.Folder, texto + ".png");
            var pixeles = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } }.Write(texto);
            using var imagen = new SKBitmap(new SKImageInfo(pixeles.Width, pixeles.Height, SKColorType.Bgra8888));
            System.Runtime.InteropServices.Marshal.Copy(pixeles.Pixels, 0, imagen.GetPixels(), pixeles.Pixels.Length);
            using var datos = imagen.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(archivo, datos.ToArray());
            return archivo;
        }

        /// <summary>
        /// A new device registered through its registration page with the administrator's code: it ends
        /// on Accesos.
        /// </summary>
        public static async Task<Pantalla> Registrado(ServidorFixture servidor, DeviceOptions opciones = null)
        {
            var pantalla = Nuevo(opciones);
            string codigo = await servidor.PreRegistrar(IdDispositivo(pantalla.Execute("ver")));
            pantalla.Execute("escribir EntryCodigoValidacion " + codigo);
            pantalla.Execute("tocar Registrar el dispositivo");
            return pantalla;
        }

        /// <summary>
        /// A registered device with a guard on duty, added through AgregarGuardia with his photo: it
        /// ends on Accesos.
        /// </summary>
        public static async Task<Pantalla> ConGuardia(ServidorFixture servidor, DeviceOptions opciones = null)
        {
            var pantalla = await Registrado(servidor, opciones);
            foreach (string orden in new[] { "tocar Activar guardia", "tocar Agregar guardia", "escribir EntryNombre Juan",
                "escribir EntryApellidoPaterno Pérez", "escribir EntryApellidoMaterno López", "escribir EntryCorporacion Vigilancia",
                "tocar Tomar fotografía", "foto " + Foto(), "tocar Aceptar", "tocar Registrar", "tocar Regresar" })
                pantalla.Execute(orden);
            return pantalla;
        }

        /// <summary>
        /// Takes one of a data page's photos and comes back to the page.
        /// </summary>
        public static void Fotografiar(Pantalla pantalla, string boton)
        {
            pantalla.Execute("tocar " + boton);
            pantalla.Execute("foto " + Foto());
            pantalla.Execute("tocar Aceptar");
        }
    }
}
