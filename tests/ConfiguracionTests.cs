/*
 * Checks that the settings page keeps each switch group as a number mask in the app's Properties.
 * It also checks that after a restart the switches are drawn from those stored masks.
 */
using System.Threading.Tasks;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class ConfiguracionTests
    {
        readonly ServidorFixture servidor;

        public ConfiguracionTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task Configuracion_SwitchesAreStoredAsMasksAndReadBackAfterARestart()
        {
            var pantalla = await Telefono.Registrado(servidor);
            pantalla.Execute("tocar Configuración");
            pantalla.Execute("cambiar Vehicular - Marca");
            pantalla.Execute("cambiar Vehicular - Nombre visitante");
            // Entry: the defaults 1, 2 and 32 plus 8 (make); exit: the default 2 plus 1 (visitor's name).
            Assert.Equal(("43", "3"), ((string)pantalla.App.Properties["fenvimexpermentrada"], (string)pantalla.App.Properties["fenvimexpermsalida"]));

            // The page after the restart must show the two switches tapped above as on and an
            // untouched one, Color, as off.
            using var otraVez = Telefono.Reiniciar(pantalla);
            string pagina = otraVez.Execute("tocar Configuración");
            Assert.Contains("Vehicular - Marca\n  interruptor: sí", pagina);
            Assert.Contains("Vehicular - Nombre visitante\n  interruptor: sí", pagina);
            Assert.Contains("Vehicular - Color\n  interruptor: no", pagina);
        }
    }
}
