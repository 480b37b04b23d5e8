using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace fenvimex.Tests
{
    /// <summary>
    /// One fresh data folder for the whole test run. The app keeps its SQLite file under
    /// LocalApplicationData, which follows XDG_DATA_HOME on Linux, so that is pointed here before
    /// any test opens the database.
    /// </summary>
    static class TestData
    {
        public static string Folder { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "fenvimex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
        }
    }
}
