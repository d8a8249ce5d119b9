// Stand-in for the shared DevExpress WinForms editor types (DevExpress.Utils, DevExpress.LookAndFeel,
// DevExpress.XtraEditors.Controls and the RepositoryItem editor settings): plain holders of what the
// forms set on them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
    }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Flat;
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003, Default }
    public enum ButtonPredefines { Glyph, Combo, Ellipsis, Delete, OK, Close, Right, Left, Up, Down, DropDown }
    public enum EditValueChangedFiringMode { Default, Buffered }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.Utils;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors.Controls;

    /// <summary>Editor settings shared by the in-place editors of a TreeList and the Properties of an editor control.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; } = BorderStyles.Default;
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        public event EventHandler EditValueChanged;

        internal void RaiseEditValueChanged(object sender) { EditValueChanged?.Invoke(sender, EventArgs.Empty); }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RepositoryItemCheckEdit : RepositoryItem { }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public bool HideSelection { get; set; } = true;
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public BorderStyles ButtonsStyle { get; set; } = BorderStyles.Default;
    }

    /// <summary>Multi-line text cell: the TreeList wraps its text and sizes its rows to it.</summary>
    public class RepositoryItemMemoExEdit : RepositoryItemButtonEdit
    {
        public ScrollBars ScrollBars { get; set; }
    }

    public class RepositoryItemFontEdit : RepositoryItemButtonEdit
    {
        public int RecentlyUsedItemCount { get; set; }
        public bool ShowSymbolFontPreview { get; set; }
    }

    public class RepositoryItemCollection : List<RepositoryItem>
    {
    }
}
