/*
 * Checks the update methods of the app's local database through the shared FenviMexDB instance.
 * Each test uses a new GUID-based community, OS or guard key, so rows left by other tests cannot
 * match. The property test runs three syncs in a row and then reads back what is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.obmevel.fenvimex.Containers.DB;
using com.obmevel.fenvimex.DB;
using com.obmevel.SharedElementsNetCore.Containers;
using Xunit;

namespace fenvimex.Tests
{
    // The app's start-up check clears the version limits table of the same SQLite file: not beside it.
    [Collection("Servidor")]
    public class FenviMexDBTests
    {
        /// <summary>
        /// Arrears default to 0, so only an explicit third argument marks a unit as behind.
        /// </summary>
        static PropiedadesContainer Prop(int id, string name, int morosidad = 0) =>
            new PropiedadesContainer { IDPropiedad = id, NombrePropiedad = name, EstatusMorosidad = morosidad };

        [Fact]
        public async Task ActualizarPropiedades_InsertsNewDeletesMissingAndUpdatesChanged()
        {
            var db = await FenviMexDB.Instance;
            string fracc = "F-" + Guid.NewGuid().ToString("N");

            // Two new properties give 2 writes, and the same set sent again gives 0.
            int first = await db.ActualizarPropiedades(fracc, new Dictionary<string, PropiedadesContainer>
            {
                ["A"] = Prop(1, "A"),
                ["B"] = Prop(2, "B"),
            });
            Assert.Equal(2, first);

            // Nothing changed: no writes.
            Assert.Equal(0, await db.ActualizarPropiedades(fracc, new Dictionary<string, PropiedadesContainer>
            {
                ["A"] = Prop(1, "A"),
                ["B"] = Prop(2, "B"),
            }));

            // A is gone, B falls into arrears, C is new.
            int second = await db.ActualizarPropiedades(fracc, new Dictionary<string, PropiedadesContainer>
            {
                ["B"] = Prop(2, "B", 1),
                ["C"] = Prop(3, "C"),
            });
            Assert.Equal(2, second);

            // Only B and C remain, with B in arrears and C holding id 3, so the delete, the update
            // and the insert all took effect.
            var stored = (await db.ObtenerPropiedadesCondominio(fracc)).OrderBy(p => p.NombrePropiedad).ToList();
            Assert.Equal(new[] { "B", "C" }, stored.Select(p => p.NombrePropiedad));
            Assert.Equal(1, stored[0].EstatusMorosidad);
            Assert.Equal(3, stored[1].IDPropiedad);
        }

        [Fact]
        public async Task ActualizarLimitesVersionApp_InsertsThenUpdatesTheSameOS()
        {
            var db = await FenviMexDB.Instance;
            string os = "OS-" + Guid.NewGuid().ToString("N");

            // Both calls return 1: the second call for the same OS replaces that row's versions
            // instead of adding a new row, as the read-back of 1.1 and 9.0 shows.
            Assert.Equal(1, await db.ActualizarLimitesVersionApp(new AppVersionTableDB { OSSystem = os, AppVersion = "1.0", MinOsVersion = "8.0" }));
            Assert.Equal(1, await db.ActualizarLimitesVersionApp(new AppVersionTableDB { OSSystem = os, AppVersion = "1.1", MinOsVersion = "9.0" }));

            var stored = await db.ObtenerLimitesVersionApp(os);
            Assert.Equal("1.1", stored.AppVersion);
            Assert.Equal("9.0", stored.MinOsVersion);
        }

        [Fact]
        public async Task BorrarRegistroGuardia_MissingIdGivesMinusOne()
        {
            var db = await FenviMexDB.Instance;
            // Deleting a guard id that is not stored returns -1.
            Assert.Equal(-1, await db.BorrarRegistroGuardia(Guid.NewGuid().ToString("N")));
        }
    }
}
