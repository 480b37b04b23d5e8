using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.obmevel.SharedElementsNetCore.Containers;
using com.obmevel.SharedElementsNetCore.Global;
using Xunit;

namespace fenvimex.Tests
{
    [Collection("Servidor")]
    public class BitacoraTests
    {
        readonly ServidorFixture servidor;

        public BitacoraTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public async Task ObtenerRegistrosBitacora_FiltersAndPagesNewestFirst()
        {
            var (logica, login) = await servidor.DispositivoConSesion();
            string placa = Guid.NewGuid().ToString("N").Substring(0, 8);
            // 21 accesses of one car, entries and exits in turn; the last one visits 102 and has a photo.
            for (int i = 0; i < 21; i++)
            {
                servidor.Estado.Bitacora.Add(new RespuestaRegistrosBitacora
                {
                    IDRegistro = i.ToString(),
                    ClaveFracc = "FRAC01",
                    Placas = placa,
                    NumTarjeton = placa + i,
                    CategoriaAcceso = i % 2 == 0 ? "ENTRADA" : "SALIDA",
                    ClavePropiedadesVisitar = new Dictionary<int, string> { { i == 20 ? 102 : 101, null } },
                    CodigoFotografias = i == 20 ? placa : null,
                    ResizedImageArrayPlacas = i == 20 ? new byte[] { 1, 2 } : null
                });
            }
            // The rows of a page, or the code when there are none.
            async Task<int> Cuantos(int pagina, int tipoFiltro, string valor, string tipoAcceso)
            {
                var r = await logica.ObtenerRegistrosBitacora(login.Tabla, "FRAC01", pagina, tipoFiltro, valor, tipoAcceso);
                return r.Res == GlobalConstants.OK ? r.InternalObject.ListaObjetos.Count : r.Res;
            }

            var pagina1 = (await logica.ObtenerRegistrosBitacora(login.Tabla, "FRAC01", 1, 1, placa.ToUpperInvariant(), "")).InternalObject.ListaObjetos;
            Assert.Equal(20, pagina1.Count);
            Assert.Equal("20", pagina1[0].IDRegistro);
            Assert.Null(pagina1[0].ResizedImageArrayPlacas);
            Assert.Equal(1, await Cuantos(2, 1, placa, ""));
            Assert.Equal(GlobalConstants.NO_DATA_FOUND, await Cuantos(3, 1, placa, ""));
            Assert.Equal(10, await Cuantos(1, 1, placa, "SALIDA"));
            Assert.Equal(1, await Cuantos(1, 2, placa + 7, ""));
            Assert.Equal(placa, (await logica.ObtenerRegistrosBitacora(login.Tabla, "FRAC01", 1, 3, "102", "")).InternalObject.ListaObjetos[0].CodigoFotografias);
            Assert.Equal(GlobalConstants.INVALID_TABLE_VALUE, (await logica.ObtenerRegistrosBitacora("OTRA", "FRAC01", 1, 0, null, "")).Res);

            Assert.Equal(new byte[] { 1, 2 }, (await logica.ObtenerFotografiasBitacora(login.Tabla, placa)).InternalObject.ResizedImageArrayPlacas);
            Assert.Equal(GlobalConstants.NO_DATA_FOUND, (await logica.ObtenerFotografiasBitacora(login.Tabla, "ninguno")).Res);
        }
    }
}
