// Stand-in support for ArcObjects object copying (IObjectCopy, IClone) and ArcObjects XML persistence
// (IXMLSerializer): walks the fields of stand-in objects. Values kept: primitives, strings, enums,
// dates, arrays, lists and other stand-in objects (shared references and cycles are preserved);
// fields of other types (delegates, UI objects) are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;

namespace ESRI.ArcGIS
{
    public static partial class ObjectGraph
    {
        private const BindingFlags c_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class RefComparer : IEqualityComparer<object>
        {
            public static readonly RefComparer Instance = new RefComparer();
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }

        private static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid);
        }

        private static bool IsGraphType(Type t)
        {
            return t.Assembly == typeof(ObjectGraph).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(System.ComponentModel.Component).IsAssignableFrom(t);
        }

        private static IEnumerable<FieldInfo> FieldsOf(Type t)
        {
            for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
            {
                foreach (FieldInfo f in c.GetFields(c_fields))
                {
                    if (!f.IsNotSerialized && !f.IsLiteral)
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Whether a value of this declared/actual type is kept in copies and XML.</summary>
        private static bool Keeps(object value)
        {
            if (value == null) return true;
            Type t = value.GetType();
            if (IsSimple(t)) return true;
            if (t.IsArray) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            if (value is ArrayList) return true;
            if (t.IsValueType && t.Assembly == typeof(ObjectGraph).Assembly) return true;
            if (t == typeof(System.Drawing.Color)) return true;
            return IsGraphType(t);
        }

        public static object DeepCopy(object source)
        {
            return Copy(source, new Dictionary<object, object>(RefComparer.Instance));
        }

        /// <summary>Copies the fields of source onto target (same type).</summary>
        public static void CopyInto(object source, object target)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            map[source] = target;
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                object v = f.GetValue(source);
                if (Keeps(v)) f.SetValue(target, Copy(v, map));
            }
        }

        private static object Copy(object source, Dictionary<object, object> map)
        {
            if (source == null) return null;
            Type t = source.GetType();
            if (IsSimple(t) || t == typeof(System.Drawing.Color)) return source;
            object done;
            if (!t.IsValueType && map.TryGetValue(source, out done)) return done;
            if (t.IsArray)
            {
                System.Array a = (System.Array)source;
                System.Array c = System.Array.CreateInstance(t.GetElementType(), a.Length);
                map[source] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), map), i);
                return c;
            }
            if (source is IList && (t.IsGenericType || source is ArrayList))
            {
                IList l = (IList)Activator.CreateInstance(t);
                map[source] = l;
                foreach (object o in (IList)source) l.Add(Copy(o, map));
                return l;
            }
            if (!IsGraphType(t) && !(t.IsValueType && t.Assembly == typeof(ObjectGraph).Assembly))
            {
                return source;
            }
            object copy = FormatterServices.GetUninitializedObject(t);
            if (!t.IsValueType) map[source] = copy;
            foreach (FieldInfo f in FieldsOf(t))
            {
                object v = f.GetValue(source);
                // A field whose value is not kept is nulled in the copy, or keeps its value if it
                // is a value type, and no error is raised. Real ArcObjects copies instead go
                // through each object's own persistence.
                f.SetValue(copy, Keeps(v) ? Copy(v, map) : (f.FieldType.IsValueType ? v : null));
            }
            return copy;
        }

        // ----- XML -----

        public static string ToXml(object root)
        {
            XmlDocument doc = new XmlDocument();
            // The element names and the .NET assembly-qualified type names written here form this
            // stub's own layout. Real ArcObjects XML persistence writes its own typed schema
            // instead, so text from one cannot be read by the other.
            XmlElement top = doc.CreateElement("ArcObjectsGraph");
            doc.AppendChild(top);
            Dictionary<object, int> ids = new Dictionary<object, int>(RefComparer.Instance);
            top.AppendChild(Write(doc, "Root", root, ids));
            return doc.OuterXml;
        }

        private static XmlElement Write(XmlDocument doc, string name, object value, Dictionary<object, int> ids)
        {
            XmlElement e = doc.CreateElement(name);
            if (value == null)
            {
                e.SetAttribute("null", "1");
                return e;
            }
            Type t = value.GetType();
            e.SetAttribute("type", t.AssemblyQualifiedName);
            if (IsSimple(t))
            {
                e.InnerText = SimpleToString(value);
                return e;
            }
            if (t == typeof(System.Drawing.Color))
            {
                e.InnerText = ((System.Drawing.Color)value).ToArgb().ToString(CultureInfo.InvariantCulture);
                return e;
            }
            int id;
            if (!t.IsValueType)
            {
                if (ids.TryGetValue(value, out id))
                {
                    e.RemoveAttribute("type");
                    e.SetAttribute("ref", id.ToString(CultureInfo.InvariantCulture));
                    return e;
                }
                id = ids.Count + 1;
                ids[value] = id;
                e.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
            }
            if (value is IList && (t.IsArray || t.IsGenericType || value is ArrayList))
            {
                foreach (object o in (IList)value) e.AppendChild(Write(doc, "Item", o, ids));
                return e;
            }
            foreach (FieldInfo f in FieldsOf(t))
            {
                object v = f.GetValue(value);
                if (!Keeps(v)) continue;
                XmlElement fe = Write(doc, "Field", v, ids);
                fe.SetAttribute("name", f.DeclaringType.Name + "." + f.Name);
                e.AppendChild(fe);
            }
            return e;
        }

        public static object FromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement root = (XmlElement)doc.DocumentElement.FirstChild;
            return Read(root, new Dictionary<int, object>());
        }

        private static object Read(XmlElement e, Dictionary<int, object> objs)
        {
            if (e.GetAttribute("null") == "1") return null;
            if (e.HasAttribute("ref")) return objs[int.Parse(e.GetAttribute("ref"), CultureInfo.InvariantCulture)];
            Type t = Type.GetType(e.GetAttribute("type"), true);
            if (IsSimple(t)) return SimpleFromString(t, e.InnerText);
            if (t == typeof(System.Drawing.Color)) return System.Drawing.Color.FromArgb(int.Parse(e.InnerText, CultureInfo.InvariantCulture));
            List<XmlElement> children = new List<XmlElement>();
            foreach (XmlNode n in e.ChildNodes) if (n is XmlElement) children.Add((XmlElement)n);
            int id = e.HasAttribute("id") ? int.Parse(e.GetAttribute("id"), CultureInfo.InvariantCulture) : 0;
            if (t.IsArray)
            {
                System.Array a = System.Array.CreateInstance(t.GetElementType(), children.Count);
                if (id > 0) objs[id] = a;
                for (int i = 0; i < children.Count; i++) a.SetValue(Read(children[i], objs), i);
                return a;
            }
            if (typeof(IList).IsAssignableFrom(t) && (t.IsGenericType || t == typeof(ArrayList)))
            {
                IList l = (IList)Activator.CreateInstance(t);
                if (id > 0) objs[id] = l;
                foreach (XmlElement c in children) l.Add(Read(c, objs));
                return l;
            }
            object o = FormatterServices.GetUninitializedObject(t);
            if (id > 0) objs[id] = o;
            Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in FieldsOf(t)) fields[f.DeclaringType.Name + "." + f.Name] = f;
            foreach (XmlElement c in children)
            {
                FieldInfo f;
                if (fields.TryGetValue(c.GetAttribute("name"), out f))
                {
                    f.SetValue(o, Read(c, objs));
                }
            }
            return o;
        }

        private static string SimpleToString(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("o", CultureInfo.InvariantCulture);
            if (v is TimeSpan) return ((TimeSpan)v).ToString("c", CultureInfo.InvariantCulture);
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is Enum) return Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static object SimpleFromString(Type t, string s)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(TimeSpan)) return TimeSpan.ParseExact(s, "c", CultureInfo.InvariantCulture);
            if (t == typeof(Guid)) return Guid.Parse(s);
            if (t.IsEnum) return Enum.ToObject(t, long.Parse(s, CultureInfo.InvariantCulture));
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }
}
