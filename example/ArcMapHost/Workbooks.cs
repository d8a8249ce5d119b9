using System;
using System.Collections.Generic;

namespace ArcMapHost
{
    /// <summary>
    /// The workbooks named on the command line, each followed by the range to select in it, with or
    /// without its sheet ("book.xlsx Crimes!A1:D20" or "book.xlsx A1:D20" for the first sheet):
    /// each is opened in the running Excel (the stand-in), the range selected, as the user does
    /// before importing from Excel.
    /// </summary>
    public static class Workbooks
    {
        /// <summary>Opens the workbooks and returns the other arguments (the shapefiles).</summary>
        public static string[] Open(string[] args)
        {
            List<string> rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    rest.Add(args[i]);
                    continue;
                }
                if (i + 1 >= args.Length)
                {
                    throw new ArgumentException("The workbook " + args[i] + " needs the range to select, e.g. Sheet1!A1:D20.");
                }
                string reference = args[i + 1];
                int bang = reference.LastIndexOf('!');
                Excel.ExcelApplication.Open(args[i], bang < 0 ? null : reference.Substring(0, bang).Trim('\''), reference.Substring(bang + 1));
                i++;
            }
            return rest.ToArray();
        }
    }
}
