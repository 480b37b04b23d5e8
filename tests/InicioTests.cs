using System.Threading.Tasks;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class InicioTests
    {
        readonly ServidorFixture servidor;

        public InicioTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task Registro_WrongCodeThenRightOneReachesAccesosAndStaysAfterARestart()
        {
            using var pantalla = Telefono.Nuevo();
            string pagina = pantalla.Execute("ver");
            Assert.Contains("== RegistrationPage ==", pagina);
            string codigo = await servidor.PreRegistrar(Telefono.IdDispositivo(pagina));

            pantalla.Execute("escribir EntryCodigoValidacion 0000abcd");
            string alerta = pantalla.Execute("tocar Registrar el dispositivo");
            Assert.Contains("El código de validación no es correcto", alerta);
            Assert.Contains("== RegistrationPage ==", pantalla.Execute("responder Ok"));

            pantalla.Execute("escribir EntryCodigoValidacion " + codigo);
            pagina = pantalla.Execute("tocar Registrar el dispositivo");
            Assert.Contains("== Accesos ==", pagina);

            using var otraVez = Telefono.Reiniciar(pantalla);
            Assert.Contains("== Accesos ==", otraVez.Execute("ver"));
        }
    }
}
