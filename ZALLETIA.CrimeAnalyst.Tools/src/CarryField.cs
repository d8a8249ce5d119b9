/*
 * Holds old/new field name pairs and finds an old name's new name by linear scan.
 */
using System.Collections.Generic;

namespace ZALLETIA.CrimeAnalyst.Tools
{
    public struct CarryField
    {
        public string oldFieldName;
        public int oldFieldIndex;
        public string newFieldName;
        
        public static string GetNewName(List<CarryField> carryFields, string oldName)
        {
            foreach (CarryField carryField in carryFields)
            {
                if (carryField.oldFieldName == oldName) return carryField.newFieldName;
            }

            // Unmatched names return an empty string; with duplicates, the first match wins.
            return "";
        }
    }
}
