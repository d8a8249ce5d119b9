// Stand-in for the ArcObjects runtime (ESRI.ArcGIS.RuntimeManager / RuntimeInfo) and for the COM
// runtime that ArcObjects relies on: there is no COM here, so Marshal.ReleaseComObject (which throws
// for a managed object) and Type.GetTypeFromProgID (not implemented under Mono) are patched once with
// Lib.Harmony. Every stand-in object derives from StandInObject, whose static constructor installs
// the patches, so program, example and tests all get them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using HarmonyLib;

namespace ESRI.ArcGIS
{
    /// <summary>Base of every stand-in ArcObjects object; installs the COM runtime stand-in.</summary>
    public abstract partial class StandInObject
    {
        static StandInObject()
        {
            ComRuntime.Install();
        }

        /// <summary>Called when the program releases this object (Marshal.ReleaseComObject).</summary>
        protected internal virtual void OnRelease()
        {
        }
    }

    /// <summary>The COM runtime stand-in (ReleaseComObject, GetTypeFromProgID).</summary>
    public static partial class ComRuntime
    {
        private static readonly object s_lock = new object();
        private static bool s_installed;
        private static Dictionary<string, Type> s_progIds;

        /// <summary>Installs the patches once per process.</summary>
        public static void Install()
        {
            lock (s_lock)
            {
                if (s_installed)
                {
                    return;
                }
                s_installed = true;
                Harmony harmony = new Harmony("ESRI.ArcGIS.StandIn.ComRuntime");
                MethodInfo release = typeof(Marshal).GetMethod("ReleaseComObject", new[] { typeof(object) });
                MethodInfo finalRelease = typeof(Marshal).GetMethod("FinalReleaseComObject", new[] { typeof(object) });
                HarmonyMethod releasePrefix = new HarmonyMethod(typeof(ComRuntime).GetMethod(nameof(ReleasePrefix), BindingFlags.NonPublic | BindingFlags.Static));
                harmony.Patch(release, prefix: releasePrefix);
                harmony.Patch(finalRelease, prefix: releasePrefix);
                MethodInfo progId1 = typeof(Type).GetMethod("GetTypeFromProgID", new[] { typeof(string) });
                MethodInfo progId2 = typeof(Type).GetMethod("GetTypeFromProgID", new[] { typeof(string), typeof(bool) });
                HarmonyMethod progIdPrefix = new HarmonyMethod(typeof(ComRuntime).GetMethod(nameof(ProgIdPrefix), BindingFlags.NonPublic | BindingFlags.Static));
                harmony.Patch(progId1, prefix: progIdPrefix);
                harmony.Patch(progId2, prefix: progIdPrefix);
            }
        }

        /// <summary>True for objects of the stand-in assembly (they stand for COM objects).</summary>
        public static bool IsStandIn(object o)
        {
            return o != null && o.GetType().Assembly == typeof(ComRuntime).Assembly;
        }

        private static bool ReleasePrefix(object o, ref int __result)
        {
            if (IsStandIn(o))
            {
                StandInObject s = o as StandInObject;
                if (s != null)
                {
                    s.OnRelease();
                }
                __result = 0;
                return false;
            }
            return true;
        }

        private static bool ProgIdPrefix(string progID, ref Type __result)
        {
            Type t = FindProgId(progID);
            if (t != null)
            {
                __result = t;
                return false;
            }
            return true;
        }

        /// <summary>The stand-in class registered under a ProgID ([ProgId] attribute), with or without version suffix.</summary>
        public static Type FindProgId(string progID)
        {
            if (string.IsNullOrEmpty(progID))
            {
                return null;
            }
            lock (s_lock)
            {
                if (s_progIds == null)
                {
                    s_progIds = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                    foreach (Type t in typeof(ComRuntime).Assembly.GetTypes())
                    {
                        foreach (ProgIdAttribute a in t.GetCustomAttributes(typeof(ProgIdAttribute), false))
                        {
                            s_progIds[a.Value] = t;
                            s_progIds[StripVersion(a.Value)] = t;
                        }
                    }
                }
                Type found;
                if (s_progIds.TryGetValue(progID, out found) || s_progIds.TryGetValue(StripVersion(progID), out found))
                {
                    return found;
                }
                return null;
            }
        }

        private static string StripVersion(string progID)
        {
            int dot = progID.LastIndexOf('.');
            int n;
            if (dot > 0 && int.TryParse(progID.Substring(dot + 1), out n))
            {
                return progID.Substring(0, dot);
            }
            return progID;
        }

        /// <summary>Creates the stand-in object registered under a ProgID.</summary>
        public static object CreateFromProgId(string progID)
        {
            Type t = FindProgId(progID);
            if (t == null)
            {
                throw new COMException("Class not registered: " + progID, unchecked((int)0x80040154));
            }
            return Activator.CreateInstance(t);
        }
    }

    /// <summary>Information about the bound ArcGIS runtime.</summary>
    public partial class RuntimeInfo : StandInObject
    {
        public string Version { get; internal set; }
        public string Path { get; internal set; }
        public ProductCode Product { get; internal set; }
    }

    public enum ProductCode
    {
        Engine = 1,
        Desktop = 2,
        Server = 3,
        EngineOrDesktop = 4
    }

    /// <summary>The runtime manager: the stand-in runtime is a Desktop runtime of version 10.8.</summary>
    public static partial class RuntimeManager
    {
        private static RuntimeInfo s_active = new RuntimeInfo { Version = "10.8", Path = AppDomain.CurrentDomain.BaseDirectory, Product = ProductCode.Desktop };

        public static RuntimeInfo ActiveRuntime
        {
            get { return s_active; }
        }

        public static bool Bind(ProductCode product)
        {
            s_active.Product = product;
            return true;
        }
    }
}
