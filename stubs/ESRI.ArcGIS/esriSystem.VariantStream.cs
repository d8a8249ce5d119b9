// Stand-in for ArcObjects esriSystem VariantStreamIO: the stream a document hands to IPersistVariant
// Save and Load. Values are kept in memory in the order written and read back in that order; an
// object that can clone itself (a property set) is stored as a copy, as a saved document holds one.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public partial class VariantStreamIOClass : StandInObject, IVariantStream
    {
        private readonly List<object> m_values = new List<object>();
        private int m_next;

        public void Write(object Value)
        {
            IClone clone = Value as IClone;
            m_values.Add(clone == null ? Value : clone.Clone());
        }

        /// <summary>The next value written, or null past the end.</summary>
        public object Read()
        {
            if (m_next >= m_values.Count) return null;
            object value = m_values[m_next++];
            IClone clone = value as IClone;
            return clone == null ? value : clone.Clone();
        }
    }
}
