// Stand-in for the Windows Running Object Table (ole32's IRunningObjectTable) and the file and
// item monikers that name the objects in it. The table lives here; it is handed once to the
// native ole32 stand-in (stubs/native/ole32.c, stub_set_rot), whose GetRunningObjectTable gives
// it back, so code that reaches the table through ole32 finds what the Excel stand-in registered.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace Excel
{
    /// <summary>The process's Running Object Table: registered objects by moniker.</summary>
    public sealed class RunningObjectTable : IRunningObjectTable
    {
        [DllImport("ole32.dll")]
        private static extern void stub_set_rot([MarshalAs(UnmanagedType.Interface)] IRunningObjectTable table);

        private const int S_OK = 0, S_FALSE = 1, MK_E_UNAVAILABLE = unchecked((int)0x800401E3), E_INVALIDARG = unchecked((int)0x80070057);

        /// <summary>
        /// The table lives only in this process, unlike the Windows Running Object Table, which
        /// other processes of the session can reach as well.
        /// </summary>
        private static RunningObjectTable s_instance;
        private static readonly object s_lock = new object();

        private readonly List<Entry> m_entries = new List<Entry>();
        private int m_nextCookie = 1;

        private sealed class Entry
        {
            public int Cookie;
            public IMoniker Moniker;
            public object Object;
            public FILETIME Time;
        }

        private RunningObjectTable() { }

        /// <summary>The table, handed to the native ole32 stand-in on first use.</summary>
        public static RunningObjectTable Instance
        {
            get
            {
                lock (s_lock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new RunningObjectTable();
                        stub_set_rot(s_instance);
                    }
                    return s_instance;
                }
            }
        }

        private static FILETIME Now()
        {
            long time = DateTime.UtcNow.ToFileTimeUtc();
            return new FILETIME { dwLowDateTime = (int)time, dwHighDateTime = (int)(time >> 32) };
        }

        private Entry Find(IMoniker moniker)
        {
            lock (m_entries)
                return m_entries.Find(e => e.Moniker.IsEqual(moniker) == S_OK);
        }

        /// <summary>
        /// grfFlags is ignored here; in Windows the ROTFLAGS passed decide whether the table keeps
        /// the registered object alive and which clients may see it.
        /// </summary>
        public int Register(int grfFlags, object punkObject, IMoniker pmkObjectName)
        {
            if (punkObject == null || pmkObjectName == null) throw new COMException("Invalid argument.", E_INVALIDARG);
            lock (m_entries)
            {
                Entry entry = new Entry { Cookie = m_nextCookie++, Moniker = pmkObjectName, Object = punkObject, Time = Now() };
                m_entries.Add(entry);
                return entry.Cookie;
            }
        }

        public void Revoke(int dwRegister)
        {
            lock (m_entries)
                if (m_entries.RemoveAll(e => e.Cookie == dwRegister) == 0)
                    throw new COMException("Not registered.", E_INVALIDARG);
        }

        public int IsRunning(IMoniker pmkObjectName) => Find(pmkObjectName) != null ? S_OK : S_FALSE;

        public int GetObject(IMoniker pmkObjectName, out object ppunkObject)
        {
            Entry entry = Find(pmkObjectName);
            ppunkObject = entry?.Object;
            return entry != null ? S_OK : MK_E_UNAVAILABLE;
        }

        public void NoteChangeTime(int dwRegister, ref FILETIME pfiletime)
        {
            lock (m_entries)
            {
                Entry entry = m_entries.Find(e => e.Cookie == dwRegister);
                if (entry == null) throw new COMException("Not registered.", E_INVALIDARG);
                entry.Time = pfiletime;
            }
        }

        public int GetTimeOfLastChange(IMoniker pmkObjectName, out FILETIME pfiletime)
        {
            Entry entry = Find(pmkObjectName);
            pfiletime = entry?.Time ?? default(FILETIME);
            return entry != null ? S_OK : MK_E_UNAVAILABLE;
        }

        public void EnumRunning(out IEnumMoniker ppenumMoniker)
        {
            lock (m_entries)
                ppenumMoniker = new MonikerEnumerator(m_entries.ConvertAll(e => e.Moniker), 0);
        }

        /// <summary>Enumerates a snapshot of the registered monikers.</summary>
        private sealed class MonikerEnumerator : IEnumMoniker
        {
            private readonly List<IMoniker> m_monikers;
            private int m_position;

            public MonikerEnumerator(List<IMoniker> monikers, int position)
            {
                m_monikers = monikers;
                m_position = position;
            }

            public int Next(int celt, IMoniker[] rgelt, IntPtr pceltFetched)
            {
                int fetched = 0;
                while (fetched < celt && m_position < m_monikers.Count)
                    rgelt[fetched++] = m_monikers[m_position++];
                if (pceltFetched != IntPtr.Zero) Marshal.WriteInt32(pceltFetched, fetched);
                return fetched == celt ? S_OK : S_FALSE;
            }

            public int Skip(int celt)
            {
                int skipped = Math.Min(celt, m_monikers.Count - m_position);
                m_position += skipped;
                return skipped == celt ? S_OK : S_FALSE;
            }

            public void Reset() => m_position = 0;

            public void Clone(out IEnumMoniker ppenum) => ppenum = new MonikerEnumerator(m_monikers, m_position);
        }
    }

    /// <summary>
    /// A file moniker (a path, as a workbook is registered) or an item moniker ("!{CLSID}", as the
    /// application is registered), compared by display name without regard to case.
    /// </summary>
    public sealed class Moniker : IMoniker
    {
        private const int S_OK = 0, S_FALSE = 1, E_NOTIMPL = unchecked((int)0x80004001), MK_E_UNAVAILABLE = unchecked((int)0x800401E3);
        private static readonly Guid CLSID_FileMoniker = new Guid("00000303-0000-0000-C000-000000000046");
        private static readonly Guid CLSID_ItemMoniker = new Guid("00000304-0000-0000-C000-000000000046");

        private readonly string m_displayName;
        private readonly bool m_item;

        private Moniker(string displayName, bool item)
        {
            m_displayName = displayName;
            m_item = item;
        }

        public static Moniker File(string path) => new Moniker(path, false);

        public static Moniker Item(string item) => new Moniker("!" + item, true);

        public void GetDisplayName(IBindCtx pbc, IMoniker pmkToLeft, out string ppszDisplayName) => ppszDisplayName = m_displayName;

        public int IsEqual(IMoniker pmkOtherMoniker)
        {
            Moniker other = pmkOtherMoniker as Moniker;
            return other != null && other.m_item == m_item && string.Equals(other.m_displayName, m_displayName, StringComparison.OrdinalIgnoreCase) ? S_OK : S_FALSE;
        }

        public void Hash(out int pdwHash) => pdwHash = StringComparer.OrdinalIgnoreCase.GetHashCode(m_displayName);

        public void GetClassID(out Guid pClassID) => pClassID = m_item ? CLSID_ItemMoniker : CLSID_FileMoniker;

        public int IsSystemMoniker(out int pdwMksys)
        {
            pdwMksys = m_item ? 4 : 2; // MKSYS_ITEMMONIKER, MKSYS_FILEMONIKER
            return S_OK;
        }

        public int IsDirty() => S_FALSE;

        public void GetSizeMax(out long pcbSize) => pcbSize = 2 * (m_displayName.Length + 1) + 16;

        /// <summary>
        /// A moniker whose object is not registered simply fails here, whereas a Windows file
        /// moniker would start the application for the file and have it load the file.
        /// </summary>
        public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
        {
            if (RunningObjectTable.Instance.GetObject(this, out ppvResult) != S_OK)
                throw new COMException("The object is not running.", MK_E_UNAVAILABLE);
        }

        public int IsRunning(IBindCtx pbc, IMoniker pmkToLeft, IMoniker pmkNewlyRunning) =>
            pmkNewlyRunning != null ? IsEqual(pmkNewlyRunning) : RunningObjectTable.Instance.IsRunning(this);

        public void GetTimeOfLastChange(IBindCtx pbc, IMoniker pmkToLeft, out FILETIME pFileTime)
        {
            if (RunningObjectTable.Instance.GetTimeOfLastChange(this, out pFileTime) != S_OK)
                throw new COMException("The object is not running.", MK_E_UNAVAILABLE);
        }

        public void Reduce(IBindCtx pbc, int dwReduceHowFar, ref IMoniker ppmkToLeft, out IMoniker ppmkReduced) => ppmkReduced = this;

        public void Enum(bool fForward, out IEnumMoniker ppenumMoniker) => ppenumMoniker = null;

        // Composition, storage and persistence of monikers are not used here; they answer as a
        // moniker that does not support them does.
        public void BindToStorage(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riid, out object ppvObj) => throw new COMException("Not supported.", E_NOTIMPL);
        public void ComposeWith(IMoniker pmkRight, bool fOnlyIfNotGeneric, out IMoniker ppmkComposite) => throw new COMException("Not supported.", E_NOTIMPL);
        public void Inverse(out IMoniker ppmk) => throw new COMException("Not supported.", E_NOTIMPL);
        public void CommonPrefixWith(IMoniker pmkOther, out IMoniker ppmkPrefix) => throw new COMException("Not supported.", E_NOTIMPL);
        public void RelativePathTo(IMoniker pmkOther, out IMoniker ppmkRelPath) => throw new COMException("Not supported.", E_NOTIMPL);
        public void ParseDisplayName(IBindCtx pbc, IMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out IMoniker ppmkOut) => throw new COMException("Not supported.", E_NOTIMPL);
        public void Load(IStream pStm) => throw new COMException("Not supported.", E_NOTIMPL);
        public void Save(IStream pStm, bool fClearDirty) => throw new COMException("Not supported.", E_NOTIMPL);

        public override string ToString() => m_displayName;
    }
}
