// Stand-in for the Android head's launcher activity: the program that switches the phone on.
using System;
using System.IO;

namespace fenvimex.Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            string datos = Path.GetFullPath(args.Length > 0 ? args[0] : "fenvimex-datos");
            // The app's SQLite file follows LocalApplicationData, which is XDG_DATA_HOME on Linux.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_DATA_HOME")))
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", datos);
            HostPlatform.Init(datos);
        }
    }
}
