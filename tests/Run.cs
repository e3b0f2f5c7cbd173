using System.IO;
using System.Reflection;
using Xunit;

// Program.regSettings and the registry are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eDocPluginXML.Tests
{
    static class Run
    {
        /// <summary>
        /// Starts the program as the driver does, with its switches.
        /// </summary>
        public static int Main(params string[] args)
        {
            MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)main.Invoke(null, new object[] { args });
        }

        public static void SaveSettings(UnitInfo unitInfo, GeneratedCase generatedCase)
        {
            Program.regSettings.unitInfo = unitInfo;
            Program.regSettings.generatedCase = generatedCase;
            Program.regSettings.Write();
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
