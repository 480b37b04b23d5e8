/*
 * Keeps the app's local SQLite store: one static async connection to a file in the local
 * application data folder, holding five tables. Callers get the object by awaiting Instance, whose
 * factory opens the connection and creates the tables before returning it, so the methods below
 * run against existing tables. Each method wraps one or a few sqlite-net calls and catches every
 * exception, reporting failure as 0, null or -1 instead of throwing. A 0 count therefore cannot
 * tell an error from no affected rows.
 */
using com.obmevel.fenvimex.Containers.DB;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace com.obmevel.fenvimex.DB
{
    public class FenviMexDB
    {
        /// <summary>
        /// Static, so the connection opened by the private constructor is the one every method and
        /// the Instance factory use; it stays null until that constructor runs.
        /// </summary>
        static SQLiteAsyncConnection Database;
        const string DatabaseFilename = "Fenvimex.db3";

        /// <summary>
        /// Opens the file read-write, creates it if absent, and uses SQLite's shared cache mode.
        /// </summary>
        const SQLiteOpenFlags Flags =
            SQLiteOpenFlags.ReadWrite |
            SQLiteOpenFlags.Create | 
            SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// Rebuilt on each access, placing Fenvimex.db3 in the platform's local application data
        /// folder.
        /// </summary>
        static string DatabasePath =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);

        /// <summary>
        /// The object must be built first, because its constructor assigns the static Database that
        /// the CreateTableAsync calls use; CreateTableAsync keeps an existing table, so stored rows
        /// survive each start.
        /// </summary>
        public static readonly AsyncLazy<FenviMexDB> Instance = new AsyncLazy<FenviMexDB>(async () =>
        {
            var instance = new FenviMexDB();
            await Database.CreateTableAsync<GuardiaTableDB>();
            await Database.CreateTableAsync<AppVersionTableDB>();
            await Database.CreateTableAsync<PropiedadesTableDB>();
            await Database.CreateTableAsync<FraccionamientosTableDB>();
            await Database.CreateTableAsync<FechasBaseTableDB>();
            return instance;
        });

        private FenviMexDB() {
            // The third argument makes sqlite-net store DateTime values as ticks.
            Database = new SQLiteAsyncConnection(DatabasePath, Flags, true);
        }

        public async Task<int> DeleteTableAppVersion()
        {
            try
            {
                return await Database.DeleteAllAsync<AppVersionTableDB>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<AppVersionTableDB> ObtenerLimitesVersionApp(string osName)
        {
            try
            {
                return await Database.Table<AppVersionTableDB>().Where(x => x.OSSystem == osName).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Upsert keyed on OSSystem: if a row exists, valores goes to UpdateAsync, which matches on
        /// the object's primary key; otherwise it is inserted. A failed lookup also returns null
        /// and so leads to the insert. Returns sqlite-net's row count, or 0 on error.
        /// </summary>
        public async Task<int> ActualizarLimitesVersionApp(AppVersionTableDB valores)
        {
            try
            {
                var existente = await ObtenerLimitesVersionApp(valores.OSSystem);
                if (existente != null)
                {
                    return await Database.UpdateAsync(valores);
                }
                else
                {
                    return await Database.InsertAsync(valores);
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<int> BorrarTodosRegistrosGuardias()
        {
            try
            {
                return await Database.DeleteAllAsync<GuardiaTableDB>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// null signals a failed query, and an empty list an empty table.
        /// </summary>
        public async Task<List<GuardiaTableDB>> ObtenerListaGuardias()
        {
            try
            {
                return await Database.Table<GuardiaTableDB>().ToListAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<GuardiaTableDB> ObtenerGuardia(string idGuardia)
        {
            try
            {
                return await Database.Table<GuardiaTableDB>().Where(x => x.IDGuardia == idGuardia).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<int> GuardadRegistroGuardia(GuardiaTableDB guardiaData)
        {
            try
            {
                return await Database.InsertAsync(guardiaData);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Looks the row up by IDGuardia first, because DeleteAsync needs the stored object and its
        /// primary key. Returns -1 both when nothing matches and on any error; otherwise returns
        /// the deleted row count.
        /// </summary>
        public async Task<int> BorrarRegistroGuardia(string idGuardia)
        {
            try
            {
                var guard = await ObtenerGuardia(idGuardia);
                if (guard != null)
                {
                    return await Database.DeleteAsync(guard);
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// InsertAsync returns the number of rows added; any exception, such as a constraint
        /// violation, gives 0.
        /// </summary>
        public async Task<int> GuardadRegistroFraccionamientos(FraccionamientosTableDB fraccsData)
        {
            try
            {
                return await Database.InsertAsync(fraccsData);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<int> DeleteTableFraccionamientos()
        {
            try
            {
                return await Database.DeleteAllAsync<FraccionamientosTableDB>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// UpdateAsync finds the row by entry's primary key, so a key that is not in the table
        /// updates nothing.
        /// </summary>
        public async Task<int> ActualizarFraccionamiento(FraccionamientosTableDB entry)
        {
            try
            {
                return await Database.UpdateAsync(entry);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<List<FraccionamientosTableDB>> ObtenerFraccionamientosCondominio()
        {
            try
            {
                return await Database.Table<FraccionamientosTableDB>().ToListAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<FraccionamientosTableDB> ObtenerFraccionamientoCondominio(string claveFracc)
        {
            try
            {
                return await Database.Table<FraccionamientosTableDB>().Where(x => x.ClaveFraccionamiento == claveFracc).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<int> GuardadRegistroPropiedades(PropiedadesTableDB propiedadData)
        {
            try
            {
                return await Database.InsertAsync(propiedadData);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<int> DeleteTablePropiedades()
        {
            try
            {
                return await Database.DeleteAllAsync<PropiedadesTableDB>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Makes the stored properties of claveFracc match propiedades, keyed by NombrePropiedad.
        /// Names only in the dictionary are inserted, names only in the table are deleted, and
        /// shared names get IDPropiedad and EstatusMorosidad copied across. For example, stored A
        /// and B against keys A and C inserts C, deletes B and, if A's values differ, rewrites A.
        /// The result adds the inserts to UpdateAllAsync's count; deletes are not counted.
        /// </summary>
        public async Task<int> ActualizarPropiedades(string claveFracc, Dictionary<string, com.obmevel.SharedElementsNetCore.Containers.PropiedadesContainer> propiedades)
        {
            int registrosAfectados = 0;
            bool flagUpdate = false;

            try
            {
                var lst = await ObtenerPropiedadesCondominio(claveFracc);
                // A null list means the read failed, so nothing changes and 0 is returned; an
                // empty list is still processed, so every key gets inserted.
                if (lst != null)
                {
                    List<string> names = lst.Select(x => x.NombrePropiedad).ToList();
                    // Keys that have no stored row of the same name.
                    var newNames = propiedades.Keys.ToList().Except(names).ToList();
                    if (newNames != null && newNames.Count > 0)
                    {
                        foreach (var name in newNames)
                        {
                            var newProp = new PropiedadesTableDB();
                            newProp.ClaveFracc = claveFracc;
                            newProp.IDPropiedad = propiedades[name].IDPropiedad;
                            newProp.NombrePropiedad = propiedades[name].NombrePropiedad;
                            newProp.EstatusMorosidad = propiedades[name].EstatusMorosidad;
                            registrosAfectados += await Database.InsertAsync(newProp);
                        }
                    }

                    foreach (var item in lst)
                    {
                        if (propiedades.ContainsKey(item.NombrePropiedad))
                        {
                            if (item.IDPropiedad != propiedades[item.NombrePropiedad].IDPropiedad)
                            {
                                item.IDPropiedad = propiedades[item.NombrePropiedad].IDPropiedad;
                                flagUpdate = true;
                            }
                            if (item.EstatusMorosidad != propiedades[item.NombrePropiedad].EstatusMorosidad)
                            {
                                item.EstatusMorosidad = propiedades[item.NombrePropiedad].EstatusMorosidad;
                                flagUpdate = true;
                            }
                        }
                        else
                        {
                            // The deleted item stays in lst, so it is still passed to
                            // UpdateAllAsync below when flagUpdate is set.
                            await Database.DeleteAsync(item);
                        }
                    }

                    // Writes every row of lst, changed or not, in one transaction (second argument
                    // true), and runs only when at least one field differed.
                    if (flagUpdate)
                    {
                        registrosAfectados += await Database.UpdateAllAsync(lst, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Inserts and deletes written before the exception are kept, even though the
                // method reports 0.
                registrosAfectados = 0;
            }

            return registrosAfectados;
        }

        /// <summary>
        /// null on a failed query, an empty list when claveFracc has no rows.
        /// </summary>
        public async Task<List<PropiedadesTableDB>> ObtenerPropiedadesCondominio(string claveFracc)
        {
            try
            {
                return await Database.Table<PropiedadesTableDB>().Where(x=> x.ClaveFracc == claveFracc).ToListAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<int> DeleteTableFechasBase()
        {
            try
            {
                return await Database.DeleteAllAsync<FechasBaseTableDB>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<int> GuardadRegistroFechaBase(FechasBaseTableDB data)
        {
            try
            {
                return await Database.InsertAsync(data);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first FechasBaseTableDB row for claveFracc, or null when none exists or the
        /// query fails.
        /// </summary>
        public async Task<FechasBaseTableDB> ObtenerFechaBaseFraccionamiento(string claveFracc)
        {
            try
            {
                return await Database.Table<FechasBaseTableDB>().Where(x => x.ClaveFraccionamiento == claveFracc).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
