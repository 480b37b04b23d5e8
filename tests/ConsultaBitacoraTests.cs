/*
 * Drives the Bitácora screen of a simulated phone through text commands and checks the rows it
 * shows. Guardar saves accesses through a second logged-in device, naming each visitor with the
 * instance's tag and a running counter. Filas then picks only those visitors out of a rendered
 * page, so rows saved by other tests never enter the comparison. Each test saves first and then
 * opens the screen; the refresh test saves once more while the list is open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using com.obmevel.SharedElementsNetCore.Containers;
using SkiaSharp;
using Xunit;

namespace fenvimex.Tests
{
    /// <summary>
    /// The Bitácora tab on a registered phone, over accesses another device of the community saves
    /// through the server's own call (each test's visitors carry a tag of their own).
    /// </summary>
    [Collection("Servidor")]
    public class ConsultaBitacoraTests
    {
        readonly ServidorFixture servidor;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own six-character tag,
        /// which also prefixes plates and card numbers so that filters match only this test's rows.
        /// </summary>
        readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
        /// <summary>
        /// The counter carries over between Guardar calls so visitor names stay unique within a
        /// test; card numbers use the per-call index i and can repeat between calls.
        /// </summary>
        int guardados;

        public ConsultaBitacoraTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Saves the accesses given (direction, unit, plates, photos) as visitors V{tag}-0, -1, ...
        /// </summary>
        async Task Guardar(params (string tipo, int casa, string placas, AccesoManualContainer fotos)[] accesos)
        {
            var (logica, login) = await servidor.DispositivoConSesion();
            for (int i = 0; i < accesos.Length; i++)
            {
                // A missing photo container becomes an empty one, and the fields below overwrite
                // what the caller set, so only the photos and the make come from the caller.
                var a = accesos[i].fotos ?? new AccesoManualContainer();
                a.ClaveFracc = "FRAC01";
                a.TipoAccesoVisitante = "VEHICULO";
                a.NombreVisitante = $"V{tag}-{guardados++}";
                a.Placas = accesos[i].placas;
                a.NumTarjeton = $"T{tag}{i}";
                a.ClavePropiedadesVisitar = new Dictionary<int, string> { { accesos[i].casa, null } };
                a.FechaAccesoUTC = DateTime.UtcNow.ToString("dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture);
                // A result of 0 is expected for every saved access.
                Assert.Equal(0, (await logica.RegistrarAcceso(login.Tabla, accesos[i].tipo, null, a)).Res);
            }
        }

        /// <summary>
        /// The rows of this test's visitors on the page, as "i" in the order shown.
        /// </summary>
        string Filas(string pagina) => string.Join(" ", Regex.Matches(pagina, $@"fila \d+: V{tag}-(\d+) ").Select(m => m.Groups[1].Value));

        /// <summary>
        /// Encodes a blank bitmap of the given size as a JPEG at quality 80, so a "(foto WxH)" line
        /// can be matched to the picture it came from.
        /// </summary>
        static byte[] Foto(int ancho, int alto)
        {
            using var mapa = new SKBitmap(ancho, alto);
            return mapa.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray();
        }

        [Fact]
        public async Task Bitacora_ListsNewestFirstFiltersAndPages()
        {
            // 22 accesses, entries and exits in turn; every third visits 102; 20 and 5 share plates.
            var accesos = new (string, int, string, AccesoManualContainer)[22];
            // For example, i=6 gives an entry to unit 102 with Q plates, and i=5 an exit to 101
            // with P plates.
            for (int i = 0; i < accesos.Length; i++)
                accesos[i] = (i % 2 == 0 ? "ENTRADA" : "SALIDA", i % 3 == 0 ? 102 : 101, i == 20 || i == 5 ? "P" + tag : "Q" + tag, null);
            await Guardar(accesos);
            using var pantalla = await Telefono.Registrado(servidor);

            // The newest row comes first. After "ver" the list ends at 2, and 0 appears only after
            // "bajar", so the 22 rows are not all loaded at once.
            Assert.StartsWith("21 20 19", Filas(pantalla.Execute("tocar Bitácora")));
            Assert.EndsWith("3 2", Filas(pantalla.Execute("ver")));
            Assert.EndsWith("2 1 0", Filas(pantalla.Execute("bajar")));

            pantalla.Execute("tocar Filtro");
            pantalla.Execute("cambiar Placa");
            pantalla.Execute("escribir entryPlacas P" + tag);
            // Only visitors 20 and 5 carry the P plates, and they are shown newest first.
            Assert.Equal("20 5", Filas(pantalla.Execute("tocar Filtrar")));

            pantalla.Execute("tocar Filtro");
            pantalla.Execute("cambiar Tarjetón");
            pantalla.Execute($"escribir entryTarjeton T{tag}7");
            Assert.Equal("7", Filas(pantalla.Execute("tocar Filtrar")));

            pantalla.Execute("tocar Filtro");
            pantalla.Execute("cambiar Casa");
            pantalla.Execute("elegir pickerCasa Casa 102");
            // Unit 102 gives the multiples of 3, counting down from 21.
            Assert.Equal("21 18 15 12 9 6 3 0", Filas(pantalla.Execute("tocar Filtrar")));

            pantalla.Execute("tocar Filtro");
            pantalla.Execute("cambiar Ninguno");
            // Choosing Ninguno drops the field filter, so only the Entradas direction applies and
            // the even indices remain.
            pantalla.Execute("cambiar Entradas");
            Assert.Equal("20 18 16 14 12 10 8 6 4 2 0", Filas(pantalla.Execute("tocar Filtrar")));

            // Removing the filter brings back the full list and hides its button.
            string pagina = pantalla.Execute("tocar Quitar filtro");
            Assert.StartsWith("21 20 19", Filas(pagina));
            Assert.DoesNotContain("[Quitar filtro]", pagina);
        }

        [Fact]
        public async Task Bitacora_DetailShowsARecordAndEachPhotoFullSize()
        {
            // The two photos differ in size so each full-size view can be told apart; the second
            // visitor has none.
            await Guardar(("ENTRADA", 102, "F" + tag, new AccesoManualContainer
            {
                MarcaVehiculo = "Nissan",
                ResizedImageArrayCredencialVehiculo = Foto(640, 480),
                ResizedImageArrayPlacas = Foto(320, 200)
            }), ("SALIDA", 101, "G" + tag, null));
            using var pantalla = await Telefono.Registrado(servidor);
            pantalla.Execute("tocar Bitácora");

            string detalle = pantalla.Execute($"tocar V{tag}-0");
            Assert.Contains("== DetalleRegistroBitacora ==", detalle);
            Assert.Matches($"V{tag}-0\\s+Casa:\\s+Casa 102[\\s\\S]*F{tag}\\s+\\|\\s+Nissan", detalle);
            Assert.Contains("(foto 640x480)", pantalla.Execute("tocar Credencial"));
            Assert.Contains("[Placas]", pantalla.Execute("tocar Regresar"));
            Assert.Contains("(foto 320x200)", pantalla.Execute("tocar Placas"));
            // The steps go back from the plate photo to the detail page and then to the list, so
            // another record can be opened.
            pantalla.Execute("atras");
            pantalla.Execute("tocar Regresar");

            // A record without photos shows none, not those of the record seen before.
            detalle = pantalla.Execute($"tocar V{tag}-1");
            Assert.Contains($"G{tag}", detalle);
            Assert.DoesNotContain("[Placas]", detalle);
            Assert.DoesNotContain("[Credencial]", detalle);
        }

        [Fact]
        public async Task Bitacora_FilterWithoutValueStaysOpenAndCancelKeepsTheFilterInForce()
        {
            await Guardar(("ENTRADA", 101, "P" + tag, null), ("ENTRADA", 101, "Q" + tag, null));
            using var pantalla = await Telefono.Registrado(servidor);
            pantalla.Execute("tocar Bitácora");
            pantalla.Execute("tocar Filtro");
            pantalla.Execute("cambiar Placa");
            pantalla.Execute("escribir entryPlacas P" + tag);
            Assert.Equal("0", Filas(pantalla.Execute("tocar Filtrar")));

            pantalla.Execute("tocar Filtro");
            pantalla.Execute("cambiar Tarjetón");
            // Switching to Tarjetón with an empty entry is not applied: Filtrar shows an alert,
            // and after Ok the filter window is still open.
            Assert.Contains("Capture el número de tarjetón a buscar.", pantalla.Execute("tocar Filtrar"));
            Assert.Contains("-- ventana --", pantalla.Execute("responder Ok"));
            // Cancelling closes the window and keeps the earlier plate filter in force, so only
            // visitor 0 is shown.
            string pagina = pantalla.Execute("tocar Cancelar");
            Assert.DoesNotContain("-- ventana --", pagina);
            Assert.Equal("0", Filas(pagina));
            // Carriage returns are removed so the two-line match holds on either kind of line
            // ending.
            Assert.Contains($"(•) Placa\n  entrada: \"P{tag}\"", pantalla.Execute("tocar Filtro").Replace("\r", ""));
        }

        [Fact]
        public async Task Bitacora_PullToRefreshShowsAnAccessSavedMeanwhile()
        {
            await Guardar(("ENTRADA", 101, null, null));
            using var pantalla = await Telefono.Registrado(servidor);
            Assert.StartsWith("0", Filas(pantalla.Execute("tocar Bitácora")));
            // The second access is saved while the list is open. "ver" still shows 0 first, and
            // only "refrescar" brings 1 to the top.
            await Guardar(("SALIDA", 101, null, null));
            Assert.StartsWith("0", Filas(pantalla.Execute("ver")));
            Assert.StartsWith("1 0", Filas(pantalla.Execute("refrescar")));
        }
    }
}
