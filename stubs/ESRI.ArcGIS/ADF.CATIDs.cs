// Stand-in for the ArcObjects ADF component-category helpers (ESRI.ArcGIS.ADF.CATIDs) that register the
// extension's classes with ArcMap: registration is kept in memory per process (there is no COM registry
// here; the stand-in application finds classes by [Guid]/[ProgId] in the loaded assemblies).
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>The registration keys recorded per category name.</summary>
    public static partial class CategoryRegistrations
    {
        private static readonly Dictionary<string, HashSet<string>> s_keys = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        public static bool IsRegistered(string category, string regKey)
        {
            lock (s_keys) { HashSet<string> k; return s_keys.TryGetValue(category, out k) && k.Contains(regKey); }
        }

        internal static void Set(string category, string regKey, bool register)
        {
            lock (s_keys)
            {
                HashSet<string> k;
                if (!s_keys.TryGetValue(category, out k)) s_keys[category] = k = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (register) k.Add(regKey); else k.Remove(regKey);
            }
        }
    }

    public static partial class MxCommands
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI Mx Commands", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI Mx Commands", regKey, false); }
    }

    public static partial class MxCommandBars
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI Mx CommandBars", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI Mx CommandBars", regKey, false); }
    }

    public static partial class MxExtension
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI Mx Extensions", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI Mx Extensions", regKey, false); }
    }

    public static partial class MxDockableWindows
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI Mx Dockable Windows", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI Mx Dockable Windows", regKey, false); }
    }

    public static partial class RendererPropertyPages
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI Renderer Property Pages", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI Renderer Property Pages", regKey, false); }
    }
}
