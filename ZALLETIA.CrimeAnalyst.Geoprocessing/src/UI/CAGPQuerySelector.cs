/*
 * Lets the user pick a query string from the parameter's coded-value domain, shown as a folder
 * tree inside a drop-down combo box. Initialize splits each domain name by the tree's path
 * separator and builds nested nodes through RecursiveAdd, then puts the current parameter value
 * into the combo text. Each text change looks the typed path up with RecursiveFind and keeps it
 * only if the matching node is tagged "Query"; otherwise the text and selection are cleared.
 * Either way SetEditor copies the text into the shared GPString and applies it to the editor. The
 * size and font handlers restore the original font and any non-positive height or width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;

using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
  /// <summary>
  /// The CAGPQuerySelector gives an easy way to manage the selection of attribute queried Features. Queries can be categorized into folders with a hierarachy of subfolders.
  /// </summary>
  [Guid("E0CB95D8-D3C0-4247-8F5A-8050E3C6B0B6")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("CrimeAnalyst.CAGPQuerySelector")]
  public class CAGPQuerySelector : UserControl, IMdElementCtrl
  {
    /// <summary>
    /// Resource section that holds the tree icons and the name of the standard root folder.
    /// </summary>
    private const string c_queryResources = "Queries";
    /// <summary>
    /// Holds the selected query text. Initialize replaces it with the editor's unpacked value, and
    /// SetEditor writes into it.
    /// </summary>
    private ESRI.ArcGIS.Geoprocessing.IGPString _gpQuery = new GPStringClass();

    private IMdElementEditor _editor;
    /// <summary>
    /// Stays null until Initialize, so text changes raised before then are not sent to the editor.
    /// </summary>
    private string _paramName;

    /// <summary>
    /// Set while a handler restores the font or size, so the property change it makes does not
    /// re-enter the handler.
    /// </summary>
    private bool restoringControlParameters_;
    private Font thisFont_;
    private int thisHeight_;
    private int thisWidth_;
    /// <summary>
    /// Name of the root folder for standard queries; RecursiveAdd compares each path's first
    /// segment with it.
    /// </summary>
    private string _standardText;

    private IContainer components;
    private TrewViewComboBox tvcQuerySelector;

    private CAResourceManager _resourceManager = CAResourceManager.Instance;

    /// <summary>
    /// Class constructor
    /// </summary>
    public CAGPQuerySelector()
    {
      InitializeComponent();
      thisFont_ = this.Font;
      thisHeight_ = this.Height;
      thisWidth_ = this.Width;
      this.SizeChanged += new EventHandler(CAGPQuerySelector_SizeChanged);
      this.FontChanged += new EventHandler(CAGPQuerySelector_FontChanged);

      try
      {
        // The order images are added fixes their indexes: 0 standard, 1 user, 2 query.
        // RecursiveAdd sets ImageIndex using these numbers.
        System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();

        imageList.Images.Add((System.Drawing.Icon)CAResourceManager.Instance.GetResource(c_queryResources, "Tree_Standard"));
        imageList.Images.Add((System.Drawing.Icon)CAResourceManager.Instance.GetResource(c_queryResources, "Tree_User"));

        System.Drawing.Bitmap queryImage = (System.Drawing.Bitmap)CAResourceManager.Instance.GetResource(c_queryResources, "Tree_Query");
        // The colour of pixel (1,1) is taken as the background and made transparent.
        queryImage.MakeTransparent(queryImage.GetPixel(1, 1));

        imageList.Images.Add(queryImage);

        tvcQuerySelector.TreeView.ImageList = imageList;

        _standardText = (string)CAResourceManager.Instance.GetResource(c_queryResources, "TreeNodeText");
      }
      catch (Exception e)
      {
        // A failed resource load is reported, and the control is still created with whatever
        // images were added before the failure.
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }
    /// <summary>
    /// Reverts any font change to the font captured in the constructor.
    /// </summary>
    private void CAGPQuerySelector_FontChanged(object sender, EventArgs e)
    {
      if (!restoringControlParameters_)
      {
        restoringControlParameters_ = true;
        this.Font = thisFont_;
        restoringControlParameters_ = false;
      }
    }
    private void CAGPQuerySelector_SizeChanged(object sender, EventArgs e)
    {
      if (!restoringControlParameters_)
      {
        // Height and width are checked separately, so each non-positive dimension is restored on
        // its own.
        if (this.Height <= 0)
        {
          restoringControlParameters_ = true;
          this.Height = thisHeight_;
          restoringControlParameters_ = false;
        }
        if (this.Width <= 0)
        {
          restoringControlParameters_ = true;
          this.Width = thisWidth_;
          restoringControlParameters_ = false;
        }
      }
    }
    /// <summary>
    /// Keeps the combo text either a valid query path or empty, and pushes the result to the
    /// editor.
    /// </summary>
    private void tvcQuerySelector_TextChanged(object sender, EventArgs e)
    {
      try
      {
        if (_paramName != null)
        {
          //if the text in the combobox hasn't been selected from the dropdownlist then try to select it.
          if (!String.IsNullOrEmpty(tvcQuerySelector.Text))
          {
            // Only the first character of PathSeparator is used. With separator "\" the text
            // "A\B\C" splits into three segments, and RecursiveFind checks the keys "A", "A\B" and
            // "A\B\C" in turn.
            TreeNode tn = RecursiveFind(tvcQuerySelector.TreeView.Nodes, tvcQuerySelector.Text.Split(tvcQuerySelector.TreeView.PathSeparator[0]), 0);
            if (tn != null)
            {
              tvcQuerySelector.TreeView.SelectedNode = tn;
            }
          }

          // Folder and root nodes are tagged "Standard", "User" or "Folder", so selecting one of
          // them clears the text.
          if (tvcQuerySelector.TreeView.SelectedNode != null && tvcQuerySelector.TreeView.SelectedNode.Tag.ToString() == "Query")
          {
            SetEditor();
          }
          else
          {
            // Clearing the selection as well makes SetEditor send an empty string rather than a
            // folder path.
            tvcQuerySelector.Text = "";
            tvcQuerySelector.TreeView.SelectedNode = null;
            SetEditor();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    #region IMdElementCtrl Members

    /// <summary>
    /// Initialises the control.
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="propname"></param>
    /// <param name="dependencies"></param>
    public void Initialize(IMdElementEditor editor, string propname, string dependencies)
    {
      IGPUtilities gpUtils = new GPUtilitiesClass();

      try
      {
        _editor = editor;
        // Must be set before the combo text is set below, because the TextChanged handler does
        // nothing while _paramName is null.
        _paramName = propname;

        //Setup the items in the ComboBox from the CodedValueDomain
        SetupTreeView((IGPCodedValueDomain)(editor.GetDomain(propname)));

        //Set the IGPString to GPString from the current editor value
        _gpQuery = (IGPString)gpUtils.UnpackGPValue(editor.GetValue(propname));

        //If the GPString value is not null then set the selected item in
        //the ComboBox to the current value
        if (!string.IsNullOrEmpty(_gpQuery.Value))
        {
          // Setting the text runs tvcQuerySelector_TextChanged, which selects the matching node or
          // clears a value that is not a query path.
          this.tvcQuerySelector.Text = _gpQuery.Value;
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    /// <summary>
    /// Releases the reference to the editor
    /// </summary>
    public void Uninitialize()
    {
      // After this, Initialize must run again before any text change or Refresh uses the editor.
      _editor = null;
      _gpQuery = null;
    }

    void IMdElementCtrl.Refresh()
    {
      // Mirrors the enabled state that the editor reports for this parameter.
      this.Enabled = _editor.GetEnabled(_paramName);
      
    }

    #endregion

    #region Helper classes and functions

    /// <summary>
    /// Sets parameters in editor corresponding to the combobox selection
    /// </summary>
    private void SetEditor()
    {
      // The text is either a query path or empty, because the TextChanged handler clears anything
      // else first.
      _gpQuery.Value = this.tvcQuerySelector.Text;

      IGPUtilities gpUtils = new GPUtilitiesClass();

      _editor.SetValue(_paramName, (IGPValue)_gpQuery);
      // SetValue stores the value and ApplyChanges commits it.
      _editor.ApplyChanges();
    }
    /// <summary>
    /// A null domain leaves the tree empty.
    /// </summary>
    private void SetupTreeView(IGPCodedValueDomain codedValueDomain)
    {
      if (codedValueDomain != null)
      {
        for (int i = 0; i < codedValueDomain.CodeCount; i++)
        {
          // Splits on every character of PathSeparator. The existing-key check in RecursiveAdd
          // means repeated names add no duplicate nodes.
          RecursiveAdd(tvcQuerySelector.TreeView.Nodes, codedValueDomain.get_Name(i).Split(tvcQuerySelector.TreeView.PathSeparator.ToCharArray()), 0);
        }
        tvcQuerySelector.TreeView.ExpandAll();
      }
    }
    /// <summary>
    /// Each node's key is the joined path up to its segment, and its text is the segment alone. For
    /// "S\F\Q" the keys are "S", "S\F" and "S\F\Q".
    /// </summary>
    private void RecursiveAdd(TreeNodeCollection currentChildren, string[] splitItems, int currentIndex)
    {
      TreeNode tn;

      string currentPath = string.Join(tvcQuerySelector.TreeView.PathSeparator, splitItems, 0, (currentIndex + 1));

      int nodeIndex = currentChildren.IndexOfKey(currentPath);

      if (nodeIndex == -1)
      {
        tn = currentChildren.Add(currentPath, splitItems[currentIndex]);

        // The last segment becomes a query node with image 2. A name with one segment therefore
        // becomes a query node at the root.
        if (currentIndex == splitItems.GetUpperBound(0))
        {
          tn.Tag = "Query";
          tn.ImageIndex = 2;
          tn.SelectedImageIndex = 2;
        }
        else if (currentIndex == 0)
        {
          // A root node is "Standard" only when its text equals _standardText; any other root is
          // "User".
          if (_standardText == splitItems[0])
          {
            tn.Tag = "Standard";
            tn.ImageIndex = 0;
            tn.SelectedImageIndex = 0;
          }
          else
          {
            tn.Tag = "User";
            tn.ImageIndex = 1;
            tn.SelectedImageIndex = 1;
          }

        }
        else
        {
          // Middle folders take the icon of their root: 0 under the standard root, 1 otherwise.
          tn.Tag = "Folder";
          if (_standardText == splitItems[0])
          {
            tn.ImageIndex = 0;
            tn.SelectedImageIndex = 0;
          }
          else
          {
            tn.ImageIndex = 1;
            tn.SelectedImageIndex = 1;
          }
        }
      }
      else
      {
        // An existing node is reused unchanged, so paths with a shared prefix share one branch and
        // its tag is not updated.
        tn = currentChildren[nodeIndex];
      }

      // Recursion stops at the last segment.
      if (splitItems.GetUpperBound(0) > currentIndex)
      {
        RecursiveAdd(tn.Nodes, splitItems, (currentIndex + 1));
      }
    }
    /// <summary>
    /// Walks the same prefix keys that RecursiveAdd creates. Returns null at the first missing
    /// prefix, or the node for the last segment.
    /// </summary>
    private TreeNode RecursiveFind(TreeNodeCollection currentChildren, string[] splitItems, int currentIndex)
    {
      string currentPath = string.Join(tvcQuerySelector.TreeView.PathSeparator, splitItems, 0, (currentIndex + 1));

      int nodeIndex = currentChildren.IndexOfKey(currentPath);

      if (nodeIndex == -1)
      {
        return null;
      }
      else
      {
        if (splitItems.GetUpperBound(0) > currentIndex)
        {
          return RecursiveFind(currentChildren[nodeIndex].Nodes, splitItems, (currentIndex + 1));
        }
        {
          // Reached when the current segment is the last one.
          return currentChildren[nodeIndex];
        }
      }
    }
    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components is never assigned in InitializeComponent, so only the base class disposal does
      // any work here.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. tvcQuerySelector_TextChanged is attached here, so changes to the text drive
    /// the editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPQuerySelector));
      this.tvcQuerySelector = new ZALLETIA.CrimeAnalyst.Core.UI.TrewViewComboBox();
      this.SuspendLayout();
      // 
      // tvcQuerySelector
      // 
      resources.ApplyResources(this.tvcQuerySelector, "tvcQuerySelector");
      this.tvcQuerySelector.DropDownHeight = 200;
      this.tvcQuerySelector.FormattingEnabled = true;
      this.tvcQuerySelector.Name = "tvcQuerySelector";
      this.tvcQuerySelector.TextChanged += new System.EventHandler(this.tvcQuerySelector_TextChanged);
      // 
      // CAGPQuerySelector
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tvcQuerySelector);
      this.Name = "CAGPQuerySelector";
      this.ResumeLayout(false);
    }

    #endregion
  }
}
