// Stand-in for Xamarin.Essentials SecureStorage: the phone's key store is a file of the data folder
// (one "key<TAB>base64 value" line per key).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object candado = new object();

        /// <summary>
        /// Values here are only Base64-encoded in a plain file, not encrypted through the platform
        /// key store as the real SecureStorage does.
        /// </summary>
        static string Archivo => Path.Combine(DeviceState.AppDataDirectory, "securestorage");

        public static Task<string> GetAsync(string key)
        {
            lock (candado)
            {
                Leer().TryGetValue(key, out string value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (candado)
            {
                var valores = Leer();
                valores[key] = value ?? throw new ArgumentNullException(nameof(value));
                Escribir(valores);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (candado)
            {
                var valores = Leer();
                if (!valores.Remove(key))
                    return false;
                Escribir(valores);
                return true;
            }
        }

        static Dictionary<string, string> Leer()
        {
            if (!File.Exists(Archivo))
                return new Dictionary<string, string>();
            return File.ReadAllLines(Archivo).Select(l => l.Split('\t'))
                .ToDictionary(p => p[0], p => Encoding.UTF8.GetString(Convert.FromBase64String(p[1])));
        }

        static void Escribir(Dictionary<string, string> valores)
        {
            File.WriteAllLines(Archivo, valores.Select(p => p.Key + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(p.Value))));
        }
    }
}
