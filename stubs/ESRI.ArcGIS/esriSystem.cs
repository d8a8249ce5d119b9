// Stand-in for ArcObjects esriSystem (ESRI.ArcGIS.esriSystem): arrays, sets, property sets, UIDs,
// cloning/copying, the XML serializer (ArcObjects XML of stand-in objects), progressors, licence
// information and the extension interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriUnits
    {
        esriUnknownUnits = 0,
        esriInches = 1,
        esriPoints = 2,
        esriFeet = 3,
        esriYards = 4,
        esriMiles = 5,
        esriNauticalMiles = 6,
        esriMillimeters = 7,
        esriCentimeters = 8,
        esriMeters = 9,
        esriKilometers = 10,
        esriDecimalDegrees = 11,
        esriDecimeters = 12
    }

    public enum esriExtensionState
    {
        esriESEnabled = 1,
        esriESDisabled = 2,
        esriESUnavailable = 4
    }

    /// <summary>Licence product levels (100 Basic, 200 Standard, 300 Advanced).</summary>
    public enum esriProductCode
    {
        esriProductCodeBasic = 100,
        esriProductCodeStandard = 200,
        esriProductCodeAdvanced = 300
    }

    public partial interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object unk);
        void Insert(int index, object unk);
        void Remove(int index);
        void RemoveAll();
    }

    public partial class ArrayClass : StandInObject, IArray
    {
        private readonly List<object> m_items = new List<object>();
        public int Count { get { return m_items.Count; } }
        public object get_Element(int index) { return m_items[index]; }
        public void Add(object unk) { m_items.Add(unk); }
        public void Insert(int index, object unk) { m_items.Insert(index, unk); }
        public void Remove(int index) { m_items.RemoveAt(index); }
        public void RemoveAll() { m_items.Clear(); }
    }

    public partial interface ISet
    {
        int Count { get; }
        void Add(object unk);
        void Remove(object unk);
        void RemoveAll();
        bool Find(object unk);
        object Next();
        void Reset();
    }

    public partial class SetClass : StandInObject, ISet
    {
        private readonly List<object> m_items = new List<object>();
        private int m_pos;
        public int Count { get { return m_items.Count; } }
        public void Add(object unk) { if (!m_items.Contains(unk)) m_items.Add(unk); }
        public void Remove(object unk) { m_items.Remove(unk); }
        public void RemoveAll() { m_items.Clear(); m_pos = 0; }
        public bool Find(object unk) { return m_items.Contains(unk); }
        public object Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    public partial interface IPropertySet
    {
        int Count { get; }
        void SetProperty(string Name, object Value);
        object GetProperty(string Name);
        void RemoveProperty(string Name);
        void GetAllProperties(out object names, out object values);
        void SetProperties(object names, object values);
        bool IsEqual(IPropertySet PropertySet);
    }

    [ComImport, Guid("8C0620A5-88C8-4843-9DC8-0728269B345C"), CoClass(typeof(PropertySetClass))]
    public partial interface PropertySet : IPropertySet { }

    /// <summary>Property names are case-insensitive, as in ArcObjects.</summary>
    public partial class PropertySetClass : StandInObject, PropertySet, IClone
    {
        private readonly List<KeyValuePair<string, object>> m_props = new List<KeyValuePair<string, object>>();

        public int Count { get { return m_props.Count; } }

        private int IndexOf(string name)
        {
            return m_props.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        public void SetProperty(string Name, object Value)
        {
            int i = IndexOf(Name);
            if (i >= 0) m_props[i] = new KeyValuePair<string, object>(Name, Value);
            else m_props.Add(new KeyValuePair<string, object>(Name, Value));
        }

        public object GetProperty(string Name)
        {
            int i = IndexOf(Name);
            if (i < 0)
            {
                throw new COMException("Property not found: " + Name, unchecked((int)0x80004005));
            }
            return m_props[i].Value;
        }

        public void RemoveProperty(string Name)
        {
            int i = IndexOf(Name);
            if (i >= 0) m_props.RemoveAt(i);
        }

        public void GetAllProperties(out object names, out object values)
        {
            string[] n = new string[m_props.Count];
            object[] v = new object[m_props.Count];
            for (int i = 0; i < m_props.Count; i++) { n[i] = m_props[i].Key; v[i] = m_props[i].Value; }
            names = n;
            values = v;
        }

        public void SetProperties(object names, object values)
        {
            IList n = (IList)names;
            IList v = (IList)values;
            for (int i = 0; i < n.Count; i++) SetProperty((string)n[i], v[i]);
        }

        public bool IsEqual(IPropertySet PropertySet)
        {
            if (PropertySet == null || PropertySet.Count != Count) return false;
            foreach (KeyValuePair<string, object> p in m_props)
            {
                object o;
                try { o = PropertySet.GetProperty(p.Key); } catch (COMException) { return false; }
                if (!Equals(o, p.Value)) return false;
            }
            return true;
        }

        public IClone Clone() { PropertySetClass c = new PropertySetClass(); c.m_props.AddRange(m_props); return c; }
        public void Assign(IClone src) { m_props.Clear(); m_props.AddRange(((PropertySetClass)src).m_props); }
        public bool IsEqual(IClone other) { return other is IPropertySet && IsEqual((IPropertySet)other); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    public partial interface IUID
    {
        object Value { get; set; }
        int SubType { get; set; }
        void Generate();
        bool Compare(IUID otherID);
    }

    [ComImport, Guid("99569E11-F924-4AC9-ADA7-0F22FD16229F"), CoClass(typeof(UIDClass))]
    public partial interface UID : IUID { }

    /// <summary>A class or interface identifier: a GUID in braces or a ProgID.</summary>
    public partial class UIDClass : StandInObject, UID
    {
        public object Value { get; set; }
        public int SubType { get; set; }
        public void Generate() { Value = Guid.NewGuid().ToString("B").ToUpperInvariant(); }
        public bool Compare(IUID otherID)
        {
            return otherID != null && string.Equals(Convert.ToString(Value), Convert.ToString(otherID.Value), StringComparison.OrdinalIgnoreCase) && SubType == otherID.SubType;
        }

        /// <summary>The GUID of Value when it is a GUID string, else null.</summary>
        public Guid? AsGuid()
        {
            Guid g;
            string s = Convert.ToString(Value);
            return Guid.TryParse(s, out g) ? g : (Guid?)null;
        }
    }

    public partial interface IClone
    {
        IClone Clone();
        void Assign(IClone src);
        bool IsEqual(IClone other);
        bool IsIdentical(IClone other);
    }

    public partial interface IObjectCopy
    {
        object Copy(object pInObject);
        void Overwrite(object pInObject, ref object pOverwriteObject);
    }

    /// <summary>Deep copy of stand-in objects (their whole field graph).</summary>
    public partial class ObjectCopyClass : StandInObject, IObjectCopy
    {
        public object Copy(object pInObject) { return ObjectGraph.DeepCopy(pInObject); }
        public void Overwrite(object pInObject, ref object pOverwriteObject) { ObjectGraph.CopyInto(pInObject, pOverwriteObject); }
    }

    public partial interface IPersistStream { }

    /// <summary>A name object: a light reference that opens the object it names.</summary>
    public partial interface IName
    {
        string NameString { get; set; }
        object Open();
    }

    public partial interface IXMLPersistedObject
    {
        object Object { get; set; }
    }

    public partial class XMLPersistedObjectClass : StandInObject, IXMLPersistedObject
    {
        public object Object { get; set; }
    }

    public partial interface IXMLSerializer
    {
        string SaveToString(object obj, object environment, object flags);
        object LoadFromString(string fromString, object environment, object flags);
    }

    /// <summary>Writes a stand-in object graph as XML text and reads it back (see ObjectGraph).</summary>
    public partial class XMLSerializerClass : StandInObject, IXMLSerializer
    {
        /// <summary>
        /// The environment and flags arguments are ignored here in both directions, unlike
        /// ArcObjects, which uses them to control how the XML is written and read.
        /// </summary>
        public string SaveToString(object obj, object environment, object flags) { return ObjectGraph.ToXml(obj); }
        public object LoadFromString(string fromString, object environment, object flags)
        {
            if (string.IsNullOrEmpty(fromString))
            {
                throw new COMException("Empty XML", unchecked((int)0x80004005));
            }
            return ObjectGraph.FromXml(fromString);
        }
    }

    public partial interface IProgressor
    {
        string Message { get; set; }
        void Show();
        void Hide();
    }

    public partial interface IStepProgressor : IProgressor
    {
        int MinRange { get; set; }
        int MaxRange { get; set; }
        int StepValue { get; set; }
        int Position { get; set; }
        void Step();
        int OffsetPosition(int offsetValue);
    }

    public partial interface ITrackCancel
    {
        bool CancelOnClick { get; set; }
        bool CancelOnKeyPress { get; set; }
        int CheckTime { get; set; }
        IProgressor Progressor { get; set; }
        bool Continue();
        void Cancel();
        void Reset();
        void StartTimer(int hWnd, int Milliseconds);
        void StopTimer();
    }

    public partial interface IESRILicenseInfo
    {
        esriProductCode DefaultProduct { get; }
        bool IsLicensed(esriProductCode product);
    }

    /// <summary>The licence level of the host; Advanced unless the host sets another.</summary>
    public partial class ESRILicenseInfoClass : StandInObject, IESRILicenseInfo
    {
        /// <summary>
        /// The level comes from this static field, which the host may set, not from the licence the
        /// process has actually initialized, unlike ArcObjects, where DefaultProduct and IsLicensed
        /// report the installed licence; IsLicensed treats a lower code as included, so with
        /// Advanced (300) set, Basic (100) and Standard (200) give true.
        /// </summary>
        public static esriProductCode HostProduct = esriProductCode.esriProductCodeAdvanced;
        public esriProductCode DefaultProduct { get { return HostProduct; } }
        public bool IsLicensed(esriProductCode product) { return product <= HostProduct; }
    }

    public partial interface IExtension
    {
        string Name { get; }
        void Startup(ref object initializationData);
        void Shutdown();
    }

    public partial interface IExtensionConfig
    {
        string ProductName { get; }
        string Description { get; }
        esriExtensionState State { get; set; }
    }

    public partial interface IExtensionManager
    {
        int ExtensionCount { get; }
        IExtension get_Extension(int index);
        IExtension FindExtension(object nameOrID);
    }
}
