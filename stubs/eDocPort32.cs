// Stand-in for the printer driver's COM object eDocPort32.Port. It reads this machine's
// printers from the text file that the environment variable PRINTERS_FILE names, a printer a
// line: name|driver name|install folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace eDocPort32
{
    public class Port
    {
        private List<string[]> printers;

        /// <summary>
        /// Throws a COMException, as an unregistered COM class does, when PRINTERS_FILE is unset
        /// or its file is missing.
        /// </summary>
        public Port()
        {
            printers = PrintersFile.Read();
            if (printers == null)
                throw new COMException("Class not registered", unchecked((int)0x80040154));
        }

        public short GetPrintersCount()
        {
            return (short)printers.Count;
        }

        /// <summary>
        /// The index counts from 1.
        /// </summary>
        public string GetPrinterNameFromIndex(short index)
        {
            return printers[index - 1][0];
        }

        public string GetInstallFolder(string printerName)
        {
            foreach (string[] printer in printers)
            {
                if (printer[0] == printerName)
                    return printer[2];
            }
            return "";
        }
    }

    /// <summary>
    /// The printers file shared by this stand-in and the one for System.Management.
    /// </summary>
    internal static class PrintersFile
    {
        /// <summary>
        /// Each printer as { name, driver name, install folder }, or null when PRINTERS_FILE is
        /// unset or its file is missing.
        /// </summary>
        public static List<string[]> Read()
        {
            string path = Environment.GetEnvironmentVariable("PRINTERS_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            List<string[]> printers = new List<string[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split('|');
                if (fields.Length == 3)
                    printers.Add(fields);
            }
            return printers;
        }
    }
}
