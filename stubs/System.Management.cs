// Stand-in for the printer query of System.Management (WMI), which this machine lacks. It
// answers "SELECT * from Win32_Printer WHERE Name LIKE '<pattern>'" from the printers file that
// the environment variable PRINTERS_FILE names (see eDocPort32.cs).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using eDocPort32;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly Regex printerQuery = new Regex(@"^SELECT \* from Win32_Printer WHERE Name LIKE '((?:[^'\\]|\\.)*)'$", RegexOptions.IgnoreCase);

        private string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// One object with the properties Name and DriverName for each printer whose name matches
        /// the LIKE pattern: % stands for any run of characters, _ for any one, case-insensitively.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = printerQuery.Match(queryString);
            if (!match.Success)
                throw new ArgumentException("Invalid query");

            // The pattern's \\ and \' escapes give \ and '.
            string pattern = Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1");
            string like = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";

            ManagementObjectCollection found = new ManagementObjectCollection();
            List<string[]> printers = PrintersFile.Read();
            if (printers == null)
                return found;

            foreach (string[] printer in printers)
            {
                if (Regex.IsMatch(printer[0], like, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    ManagementObject obj = new ManagementObject();
                    obj.Properties.Add(new PropertyData("Name", printer[0]));
                    obj.Properties.Add(new PropertyData("DriverName", printer[1]));
                    found.Add(obj);
                }
            }
            return found;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        public List<PropertyData> Properties = new List<PropertyData>();
    }

    public class PropertyData
    {
        public string Name;
        public object Value;

        public PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
