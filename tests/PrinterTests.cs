/*
 * Checks the printer side of Program. Each test writes a printers file and points PRINTERS_FILE at
 * it, and both the printer port class and the WMI-style searcher read that file. Install and
 * remove of the plugin ini run through Run.Main, and the driver check is called directly.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace eDocPluginXML.Tests
{
    public class PrinterTests
    {
        /// <summary>
        /// Points PRINTERS_FILE at a new printers file of the given "name|driver name|install
        /// folder" lines.
        /// </summary>
        private static void UsePrinters(params string[] printers)
        {
            string file = Path.Combine(Run.NewFolder(), "printers.txt");
            File.WriteAllLines(file, printers);
            // The variable is process-wide, and each reader rereads the file, so the latest call
            // decides which printers a test sees.
            Environment.SetEnvironmentVariable("PRINTERS_FILE", file);
        }

        [Fact]
        public void InstallWritesTheIniForTheDriversPrintersAndRemoveDeletesIt()
        {
            string folder = Run.NewFolder();
            // Two printers share the driver name that the program looks for, and Laser has a
            // different one. Each install folder lies inside the test's own folder.
            UsePrinters("PDF Office|eDocPrintPro|" + folder + "/office", "eDocnpf|eDocPrintPro|" + folder + "/npf", "Laser|Laser Driver|" + folder + "/laser");
            string ini = Path.Combine(folder, "office", "Plugins", "eDocXML.ini");

            Run.Main("/LANG=en", "/INSTALL");

            Assert.Equal(new[] { "[Params]", "Description=Extracts text information from PDF files as XML", "Type=exe", "Path=" + Application.ExecutablePath, "Extensions=pdf", "HasUI=yes" }, File.ReadAllLines(ini));
            // The second printer has the matching driver, yet no folder is created for it, nor for
            // Laser.
            Assert.False(Directory.Exists(Path.Combine(folder, "npf")));
            Assert.False(Directory.Exists(Path.Combine(folder, "laser")));

            Run.Main("/LANG=en", "/REMOVE");

            Assert.False(File.Exists(ini));
        }

        [Fact]
        public void DriverCheckAlsoMatchesANameThatEndsWithTheGivenOne()
        {
            UsePrinters("My PDF Office|eDocPrintPro|/tmp", "Laser|Laser Driver|/tmp");

            // The searcher's LIKE match lets "My PDF Office" answer for "PDF Office".
            Assert.True(Program.IsEDocPrintPro("PDF Office"));
            // Laser is found, but its driver name does not match.
            Assert.False(Program.IsEDocPrintPro("Laser"));
        }
    }
}
