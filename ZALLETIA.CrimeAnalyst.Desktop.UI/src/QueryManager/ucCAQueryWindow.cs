/*
 * Keeps a dock-window control that shows saved query expressions as a tree and applies them to the
 * current layer or table in the ArcGIS map. Each query is a Unicode .exp file whose first line is
 * a where clause. A node's TreeView full path, joined with backslashes, is mapped back to a file
 * path by replacing the root node's text with the configured standard or user query folder.
 * Double-clicking a query builds a selection set with the combo's method. Context-menu commands
 * rename, delete, edit or create queries on disk. The two FileSystemWatchers then reload the tree
 * and redraw the dock window. The constructor loads the settings before it fills the tree or
 * starts the watchers, and a configuration change repeats that same sequence.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geometry;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI.QueryManager
{
    /// <summary>
    /// Summary description for ucCAQueryWindow.
    /// </summary>
    public class ucCAQueryWindow : System.Windows.Forms.UserControl
    {
        //Private Member Variables.
        #region Private Member Variables

        private const string c_resources = "Queries";
        //Resource Manager.
        private CAResourceManager _resManager = CAResourceManager.Instance;
        
        //Configuration Settings
        private CAApplicationSettings m_appSettings;

        // Contains a reference to the ArcMap application.
        private ESRI.ArcGIS.Framework.IApplication m_app;
        #endregion
        //End of Private Member Variables.

        //Windows Designer Generated Private Member Variables.
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Read-only display of the selected query's clause with "WHERE " put in front;
        /// txtQuery_TextChanged copies the full text into the tooltip so long clauses can still be
        /// read.
        /// </summary>
        private System.Windows.Forms.TextBox txtQuery;
        private System.Windows.Forms.Label lblSelMethod;
        /// <summary>
        /// Drop-down list whose text is compared against resource strings in tvQueries_DoubleClick
        /// to pick the NEW, ADD, AND or REMOVE selection mode.
        /// </summary>
        private System.Windows.Forms.ComboBox cboSelMethod;
        /// <summary>
        /// Images are appended in the constructor in the order Standard, User, Query, so they sit
        /// at indexes 0, 1 and 2.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// Node behaviour is chosen by the string in each node's Tag: "Standard", "User", "Folder"
        /// or "Query", plus "FAIL TO LOAD" when filling fails.
        /// </summary>
        private System.Windows.Forms.TreeView tvQueries;
        /// <summary>
        /// Handlers address its items by position, and the order comes from InitializeComponent: 0
        /// Execute, 1 Modify, 2 Rename, 3 Delete, 4 New Query, 5 New Query Based on Existing.
        /// </summary>
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItemExecute;
        private System.Windows.Forms.MenuItem menuItemModify;
        private System.Windows.Forms.MenuItem menuItemRename;
        private System.Windows.Forms.MenuItem menuItemDelete;
        private System.Windows.Forms.MenuItem menuItemNewQuery;
        private System.Windows.Forms.MenuItem menuItemNewQueryBasedonExisting;
        /// <summary>
        /// Watches the standard query folder; WatchFolder attaches only its Created handler,
        /// because Renamed and Deleted are wired to fileSystemWatcher2 alone.
        /// </summary>
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        /// <summary>
        /// Watches the user query folder for created, renamed and deleted entries;
        /// SynchronizingObject is this control, so its events run on the UI thread and may touch
        /// tvQueries.
        /// </summary>
        private System.IO.FileSystemWatcher fileSystemWatcher2;
        #endregion
        //End of Windows Designer Generated Private Member Variables.

        #region Constructor/Destructor Methods

        public ucCAQueryWindow(ESRI.ArcGIS.Framework.IApplication app)
        {
            //Required designer variable.
            InitializeComponent();
            // Set Label Text.
            lblSelMethod.Text = (string) _resManager.GetResource(c_resources, "lblSelMethod");
            
            // Used later for the map document, as the dockable-window manager, and for its hWnd as
            // the parent of dialogs.
            m_app = app; 
            //Load config settings.
            m_appSettings = new ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings();
            // Settings must be loaded before the tree fill and the watchers below, because both
            // read the query folder paths from them.
            m_appSettings.LoadAppSettings();

            //Image List add Icons.
            imageList1.Images.Add((Icon)_resManager.GetResource(c_resources, "Tree_Standard"));
            // After this add, the Standard icon is at index 0 and the User icon at index 1.
            imageList1.Images.Add((Icon)_resManager.GetResource(c_resources, "Tree_User"));
            // The query icon is a bitmap rather than an icon, so it needs a transparent colour set
            // on it before it goes into the list.
            Bitmap bm = (Bitmap)_resManager.GetResource(c_resources,"Tree_Query");

            //Make background colour transparent.
            bm.MakeTransparent(bm.GetPixel(1,1));
            // Whatever colour the pixel at (1,1) has is treated as background, and the bitmap
            // becomes image index 2.
            imageList1.Images.Add((Image)(bm));

            //Add Selection Methods to the drop down list.
            AddSelectionMethods();

            //Update the context menu items based upon resources. 
            UpdateMenuItems();

            //Fill tree view with standard and user queries.
            try
            {
                // The tree and both folder paths are handed to the helper to build the nodes; if
                // this throws, the watchers below are never started.
                CAExecuteQueryHelper.GetItems(ref tvQueries, m_appSettings.StandardQueryDirectory, m_appSettings.UserQueryDirectory,"");

                // Placed inside the try so that folders that failed to load are not watched; an
                // empty setting leaves its watcher disabled.
                WatchFolder(fileSystemWatcher1, m_appSettings.StandardQueryDirectory);
                WatchFolder(fileSystemWatcher2, m_appSettings.UserQueryDirectory);
               
            }                 
            catch(Exception Ex)
            {
                //Bad Query directories.
                TreeNode node =tvQueries.Nodes.Add(Ex.Message);
                // The error text becomes a single node whose tag matches none of the tags tested
                // elsewhere, so selecting it clears the query box and double-clicking it does
                // nothing.
                node.Tag = "FAIL TO LOAD";
            }

            //Need to know when the configuration has changed.
            frmConfig.ConfigurationChanged += new ZALLETIA.CrimeAnalyst.Desktop.UI.frmConfig.ConfigEventHandler(frmConfig_ConfigurationChanged);            
        }
        
        /// <summary>
        /// Unhooks the static frmConfig.ConfigurationChanged event whether or not disposing is
        /// true. Until that happens the static event holds a reference to this control, and its
        /// handler keeps reloading the tree. The removal matches because delegates are equal when
        /// they share the same target and method.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            //Unhook event.
            frmConfig.ConfigurationChanged -= new ZALLETIA.CrimeAnalyst.Desktop.UI.frmConfig.ConfigEventHandler(frmConfig_ConfigurationChanged);
            base.Dispose( disposing );
        }
        #endregion
        //End of Constructor/Destructor Methods.

        #region User interface event handlers
        private void txtQuery_TextChanged(object sender, System.EventArgs e)
        {
            //Update tool tip.
            toolTip.SetToolTip(txtQuery,txtQuery.Text);
        }

        /// <summary>
        /// Runs the selected query against the layer or table returned by CAUtility.GetUserTable.
        /// The query file is resolved and read first. A trial selection set is created as a
        /// validity check. The real selection then uses the combo's method, and the selection table
        /// is updated. menuItemExecute_Click calls this with null arguments, which is possible
        /// because neither argument is read.
        /// </summary>
        private void tvQueries_DoubleClick(object sender, EventArgs e)
        {
            //Select the records on the active map.
            IActiveView pActiveView = null;
            IMxDocument pMxDocument = null;
            object obj = null;
            CAUtility caUtility = new CAUtility();
            IQueryFilter pQueryFilter= null;
            IFeatureLayer pFeatureLayer= null;
            IStandaloneTable pStandaloneTable= null;
            IFeatureSelection pFeatureSelection = null;
            ITableSelection pTableSelection = null;

            try
            {
                //Make sure user has selected a query.
                if (tvQueries.SelectedNode.Tag.ToString() != "Query")
                {
                    return;
                }

                // FullPath joins node texts with the TreeView separator, for example
                // "Standard\Burglary\Night"; the helper swaps the root text for a real folder
                // path.
                String strFilePath = tvQueries.SelectedNode.FullPath;
                //Make sure we are using user or standard directory info in the file path.
                strFilePath = CAExecuteQueryHelper.GetFilePathOfQuery(m_appSettings.StandardQueryDirectory, m_appSettings.UserQueryDirectory,
                strFilePath);

                //Check to see if we have selected an active map.                
                pMxDocument = (IMxDocument)m_app.Document;
                // The focus map is cast to IActiveView so the view can be refreshed after the
                // selection changes.
                pActiveView = (IActiveView)pMxDocument.FocusMap;

                // Ends with the "ActiveMap" message when the focus map does not also expose IMap.
                if (!(pActiveView is IMap))
                {
                    MessageBox.Show((string) _resManager.GetResource("CrimeAnalyst","ActiveMap"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    return;
                 }

                //Get an instance of the selected table in the active map.
                obj = caUtility.GetUserTable(m_app);

                // No layer or table from GetUserTable ends the run here without a message.
                if(obj == null)
                {
                    return;
                }
                
                //Get the expression and create the query filter.                
                String sFilter = CAExecuteQueryHelper.GetQueryTextFromPath(strFilePath);
                // The filter object holds the clause, but the selection helpers below are passed
                // the clause string sFilter.
                pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = sFilter;
                
                // Feature layers go through IFeatureSelection and redraw the view; standalone
                // tables take the ITableSelection branch below, and any other object type is
                // skipped.
                if (obj is IFeatureLayer)
                {
                    pFeatureLayer = (IFeatureLayer)obj;
                    
                    //Need an IDisplayTable for calling createselectionset.
                    IDisplayTable pDisplayTable = (IDisplayTable)pFeatureLayer;

                    //Need the IFeatureSelection interface to apply the selection set , this works on the underlying datasource.
                    pFeatureSelection = (IFeatureSelection)pFeatureLayer;

                    //Make sure something has been returned before we apply the selection method.
                    try
                    {                        
                        // A trial selection set is built only to test the clause; any exception
                        // counts as an invalid expression, and the run stops before the current
                        // selection is changed.
                        CAExecuteQueryHelper.CreateSelectionSet(sFilter, pDisplayTable);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show((string)_resManager.GetResource(c_resources, "ExpressionValid"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
                        return;
                    }
                    // Redraws the selection layer before it changes. In the branches below, any
                    // combo text that is not Add, New or And falls to REMOVE, so the Remove item
                    // relies on that else branch.
                    pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);

                    //Select the records based upon our method.
                    if (cboSelMethod.Text == (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodAdd"))
                    {
                        //Add to selection.
                        CAExecuteQueryHelper.SelectRecords(ref pFeatureSelection, sFilter, ref pDisplayTable, "ADD");
                    }
                    else if (cboSelMethod.Text == (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodNew"))
                    {
                        //New Selection.
                        CAExecuteQueryHelper.SelectRecords(ref pFeatureSelection, sFilter, ref pDisplayTable, "NEW");
                    }
                    else if (cboSelMethod.Text == (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodAnd"))
                    {
                        //And Selection.
                        CAExecuteQueryHelper.SelectRecords(ref pFeatureSelection, sFilter, ref pDisplayTable, "AND");
                    }
                    else
                    {
                        //remove selection.
                        CAExecuteQueryHelper.SelectRecords(ref pFeatureSelection, sFilter, ref pDisplayTable, "REMOVE");			
                    }
                    // Second redraw so the map shows the selection that was just applied.
                    pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);

                    //Update the associated Selection Table.
                    ZALLETIA.CrimeAnalyst.Core.CAUtility.UpdateTable(pFeatureLayer,null,pFeatureSelection.SelectionSet);

                    //Missing items message.
                    if (pFeatureSelection.SelectionSet.Count == 0)
                    {
                        // An empty selection after applying is reported with the
                        // "ExpressionSuccess" text rather than as an error.
                        MessageBox.Show((string) _resManager.GetResource(c_resources,"ExpressionSuccess"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    }
                 }
                else if (obj is IStandaloneTable)
                {
                    // Standalone tables show nothing on the map, so this branch makes no
                    // PartialRefresh calls.
                    pStandaloneTable =(IStandaloneTable)obj;
                    
                    //Need an IDisplayTable for calling createselectionset.
                    IDisplayTable pDisplayTable = (IDisplayTable)pStandaloneTable;
                    
                    //Need the underlying datasource.
                    ITable pTable = pDisplayTable.DisplayTable;

                    //Need the ITableSelection interface to apply the selection set , this works on the underlying datasource.
                    pTableSelection = (ITableSelection)pStandaloneTable;

                    //Make sure something has been returned before we apply the selection method.
                    try
                    {                        
                        // Same trial selection as the layer branch, used here to reject bad
                        // clauses before the table's selection is touched.
                        CAExecuteQueryHelper.CreateSelectionSet(sFilter, pDisplayTable);
                    }
                    catch (Exception)
                    {
                        // Uses the "ExpressionValidTable" text, which differs from the layer
                        // branch's "ExpressionValid".
                        MessageBox.Show((string) _resManager.GetResource(c_resources,"ExpressionValidTable"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                        return;
                    }

                    //Select the records based upon our method.
                    if (cboSelMethod.Text == (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodAdd"))
                    {
                        //Add to selection.
                        CAExecuteQueryHelper.SelectTableRecords(ref pTableSelection, sFilter, ref pTable,"ADD");
                    }
                    else if (cboSelMethod.Text == (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodNew"))
                    {
                        //New Selection.
                        CAExecuteQueryHelper.SelectTableRecords(ref pTableSelection, sFilter, ref pTable, "NEW");
                    }
                    else if (cboSelMethod.Text == (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodAnd"))
                    {
                        //And Selection.
                        CAExecuteQueryHelper.SelectTableRecords(ref pTableSelection, sFilter, ref pTable,"AND");
                    }
                    else
                    {
                        //remove selection.
                        CAExecuteQueryHelper.SelectTableRecords(ref pTableSelection, sFilter, ref pTable, "REMOVE");			
                    }

                    //Update the associated Selection Table.
                    ZALLETIA.CrimeAnalyst.Core.CAUtility.UpdateTable(null,pStandaloneTable,pTableSelection.SelectionSet);

                    //Missing items message.
                    if (pTableSelection.SelectionSet.Count == 0)
                    {
                        // As with layers, a selection that comes out empty gets the
                        // "ExpressionSuccess" message.
                        MessageBox.Show((string) _resManager.GetResource(c_resources,"ExpressionSuccess"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    }
                 }                
            }
            catch(CACoreException ex)
            {
                // Core and tools exceptions carry messages meant for the user, so only their text
                // is shown; any other exception falls through to the full ToString dump below.
                MessageBox.Show((string) ex.Message,(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));                
            }
            catch(CAToolsException ex)
            {
                MessageBox.Show((string) ex.Message,(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));                
            }
            catch(Exception ex)
            {
                // Builds the generic error text, the product short title, and the full exception
                // with its stack trace.
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
            finally
            {
                // Clears each local reference whatever path the method took.
                pActiveView = null;
                pMxDocument = null;

                obj = null;
                caUtility = null;
                pQueryFilter= null;

                pFeatureLayer= null;
                pStandaloneTable= null;

                pFeatureSelection = null;
                pTableSelection = null;
            }

        }
        /// <summary>
        /// Shows the selected query's clause in txtQuery. It maps the node's full path to the .exp
        /// file in the same way as menuItemModify_Click and menuItemNewQueryBasedonExisting_Click,
        /// then reads only the first line of that file.
        /// </summary>
        private void tvQueries_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            StreamReader sr=null;
            try
            {
                //Make sure user has selected a query.
                if (tvQueries.SelectedNode.Tag.ToString() != "Query")
                {
                    // Selecting a root, a folder or the failure node empties the query box.
                    txtQuery.Text = "";
                    return;
                }
                String strFilePath = tvQueries.SelectedNode.FullPath;
                              
                //Make sure we are using user or standard directory info in the file path.
                DirectoryInfo dirInfo;
                // With a standard folder set, a path whose first part starts with that folder's
                // last name is mapped to it, and every other path is mapped to the user folder.
                // With no standard folder set, every path goes to the user folder.
                if(m_appSettings.StandardQueryDirectory != "")
                {
                    dirInfo = new DirectoryInfo(m_appSettings.StandardQueryDirectory);
                    if (strFilePath.StartsWith(dirInfo.Name ))
                    {
                        // Example: standard folder "C:\Q\Standard" and FullPath
                        // "Standard\Theft\Night" give IndexOf("\") = 8, so the result is
                        // "C:\Q\Standard" + "\Theft\Night". The path must contain a backslash, or
                        // Substring(-1) throws.
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }
                    else
                    {
                        dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }
                }
                else
                {
                    // No standard folder is configured, so the root's text is replaced by the user
                    // folder path.
                    dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }

                try
                {
                    // Opens the file as UTF-16 (Encoding.Unicode), which must match how query
                    // files are written.
                    sr = new StreamReader(strFilePath + ".exp", Encoding.Unicode);
                }
                        
                catch(FileNotFoundException)
                {
                    // A missing file gets its own two-part message; other I/O errors reach the
                    // outer catch.
                    MessageBox.Show((string) _resManager.GetResource(c_resources,"QueryNotFound1") + "\n" +  (string) _resManager.GetResource(c_resources, "QueryNotFound2"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    return;
                }

                //Read the expression file and update the query message with the content.
                String strQuery = sr.ReadLine();
                // ReadLine returns null for an empty file, so the box is cleared instead of
                // showing a bare "WHERE ".
                if(strQuery == null) 
                {
                    txtQuery.Text = "";
                    sr.Close();
                    return;
                }

                sr.Close();
                // Only the first line is shown, so any later lines in the file are ignored.
                txtQuery.Text = "WHERE " + strQuery;           
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
            finally
            {
                sr = null;
            }
        }
        /// <summary>
        /// Blocks renaming of protected nodes before the edit box opens. This also covers edits
        /// started from menuItemRename_Click, because BeginEdit raises this event.
        /// </summary>
        private void tvQueries_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            string strFilePath = e.Node.FullPath;
            if (m_appSettings.StandardQueryDirectory != "")
            {
                DirectoryInfo dirInfo =  new DirectoryInfo(m_appSettings.StandardQueryDirectory);
                // The non-short-circuit "|" evaluates both tests. The user root node, and every
                // node whose full path starts with the standard folder's name, cannot be renamed.
                if (strFilePath.StartsWith(dirInfo.Name ) | e.Node.Tag.ToString() == "User")
                {
                    // do not allow label to be changed
                    e.CancelEdit = true;
                    return ;
                }
            }
            else
            {
                // With no standard folder configured, only the user root is protected.
                if (e.Node.Tag.ToString() == "User")
                {
                    // do not allow label to be changed
                    e.CancelEdit = true;
                    return;        
                }
            }
        }
        /// <summary>
        /// Applies a finished label edit to disk under the user folder. While this event runs,
        /// e.Node.Text still holds the old name and e.Label holds the new one. File.Move renames
        /// query files and Directory.Move renames folders. The user-folder watcher then reloads the
        /// tree.
        /// </summary>
        private void tvQueries_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            try
            {
                //Get filepath to user directory, query folder and new name.
                string strNode = e.Node.Text;                
                string strLabelEdit = e.Label;
                // e.Label is null when the edit was cancelled or left unchanged; an identical name
                // also skips the move.
                if (strLabelEdit == null || strNode==strLabelEdit)
                {
                    e.CancelEdit = true;
                    return;
                }

                //Add this validation, because the underlying file sytem might allow it , but it does not allow resource and some other files.
                if (!CAUtility.ValidatePunctuation(strLabelEdit))
                {
                    // Names rejected by ValidatePunctuation cancel the edit, so the node keeps its
                    // old text.
                    MessageBox.Show((string) _resManager.GetResource(c_resources,"InvalidChars"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    e.CancelEdit = true;
                    return;
                }
                
                DirectoryInfo dirInfo =  new DirectoryInfo(m_appSettings.UserQueryDirectory);                
                // The path is built from the parent node, because the renamed node itself is the
                // part that changes.
                string strFilePath = e.Node.Parent.FullPath;
                int intPathLoc = strFilePath.IndexOf(@"\");
                if (intPathLoc != -1)
                {
                    // Example: user folder "D:\UserQ" and parent path "User Queries\Theft" give
                    // "D:\UserQ" + "\Theft" + "\".
                    strFilePath = dirInfo.ToString() + strFilePath.Substring(intPathLoc) + @"\";
                }
                else
                {
                    strFilePath = dirInfo.ToString() + @"\";
                }
                
                if (e.Node.Tag.ToString() == "Query")
                {                                
                    // Queries are renamed with their .exp extension added to both names; an
                    // existing target or a missing source throws into the catch below.
                    File.Move(strFilePath+strNode+".exp",strFilePath+strLabelEdit+".exp");                
                }
                else
                {
                    // Any non-query node, meaning a folder, is renamed as a directory, and its
                    // contents move with it.
                    Directory.Move(strFilePath+strNode,strFilePath+strLabelEdit);
                }
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }

        }
        /// <summary>
        /// Reuses the double-click logic on the node that tvQueries_MouseDown selected.
        /// </summary>
        private void menuItemExecute_Click(object sender, System.EventArgs e)
        {
            tvQueries_DoubleClick(null,null);                        

        }
        /// <summary>
        /// Starts an in-place edit; tvQueries_BeforeLabelEdit may still cancel it.
        /// </summary>
        private void menuItemRename_Click(object sender, System.EventArgs e)
        {
            if  ( tvQueries.SelectedNode.IsEditing==false)
            {
                tvQueries. SelectedNode.BeginEdit();
            }
        }
        /// <summary>
        /// Right-clicking selects the node under the cursor and builds the context menu for it. All
        /// six items are hidden first, and then only those valid for the node's tag and its root
        /// (user or standard) are shown. Nodes that allow no command get no menu at all.
        /// </summary>
        private void tvQueries_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    // Right-clicking does not change the TreeView selection by itself, so the node
                    // has to be found from the mouse position.
                    TreeNode myNode =tvQueries.GetNodeAt(e.X,e.Y);

                    if (myNode ==null)
                    {
                        // Right-clicking empty space removes the menu, so nothing pops up.
                        tvQueries.ContextMenu = null;
                        return ;
                    }

                    // Selecting the node makes the menu handlers, which all read SelectedNode, act
                    // on the node that was clicked.
                    tvQueries.SelectedNode= myNode;
                    // Indexes 0 to 5 cover exactly the six items added in InitializeComponent.
                    for (int i = 0;i<=5; i++)
                    {
                        contextMenu1.MenuItems[i].Visible = false;
                    }
                    switch (myNode.Tag.ToString())
                    {
                        // The standard root allows no commands.
                        case "Standard":
                            tvQueries.ContextMenu =null;                    
                            break;
                        // The user root only allows New Query (index 4).
                        case "User":
                            tvQueries.ContextMenu =contextMenu1;
                            contextMenu1.MenuItems[4].Visible = true;
                            break;
                        case "Query":
                            tvQueries.ContextMenu =contextMenu1;
                            DirectoryInfo dirInfo =  new DirectoryInfo(m_appSettings.UserQueryDirectory);
                            // The test is whether the path starts with the "User" resource text; a
                            // user query allows Execute, Modify, Rename and Delete (indexes 0 to
                            // 3).
                            if (tvQueries.SelectedNode.FullPath.StartsWith(  (string)_resManager.GetResource(c_resources,"User"))) // user
                            {
                                contextMenu1.MenuItems[0].Visible = true;
                                contextMenu1.MenuItems[1].Visible = true;
                                contextMenu1.MenuItems[2].Visible = true;
                                contextMenu1.MenuItems[3].Visible = true;
                            }
                            else
                            {
                                // Any other query is treated as standard and allows Execute and
                                // New Query Based on Existing (indexes 0 and 5).
                                contextMenu1.MenuItems[0].Visible = true;
                                contextMenu1.MenuItems[5].Visible = true;
                            }
                            break;
                        // Standard folders get no menu; user folders allow Rename, Delete and New
                        // Query (indexes 2, 3 and 4).
                        case "Folder":
                            DirectoryInfo dirInfo1 =  new DirectoryInfo(m_appSettings.UserQueryDirectory);
                            if (tvQueries.SelectedNode.FullPath.StartsWith( (string)_resManager.GetResource(c_resources,"User")))
                            {
                                tvQueries.ContextMenu =contextMenu1;
                                contextMenu1.MenuItems[2].Visible = true;
                                contextMenu1.MenuItems[3].Visible = true;
                                contextMenu1.MenuItems[4].Visible = true;
                            }
                            else
                            {
                                tvQueries.ContextMenu =null;
                            }
                            break;
                    }
                }            
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
        }
        /// <summary>
        /// Deletes the selected query file or folder under the user folder after a yes/no prompt,
        /// then removes its node. Only Query and Folder nodes under the user root offer Delete,
        /// because of tvQueries_MouseDown.
        /// </summary>
        private void menuItemDelete_Click(object sender, System.EventArgs e)
        {
            try
            {
                DialogResult result;
                //Make more clear confirmation message when user is actually deleting folder .
                if (tvQueries.SelectedNode.Tag.ToString() == "Folder" )
                {
                    // Folders get an extra line in the prompt because the delete below is
                    // recursive.
                    result = MessageBox.Show((string)_resManager.GetResource(c_resources,"AreYouSure") +"\n\n" + (string)_resManager.GetResource(c_resources,"SubFoldersDeleted"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);                    
                }
                else
                {
                    result = MessageBox.Show((string) _resManager.GetResource(c_resources,"AreYouSure"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);                    
                }

                if (result == DialogResult.Yes)
                {
                
                    DirectoryInfo dirInfo =  new DirectoryInfo(m_appSettings.UserQueryDirectory);                
                    // Builds the parent's disk path the same way as tvQueries_AfterLabelEdit,
                    // always rooted at the user folder.
                    string strPath= tvQueries.SelectedNode.Parent.FullPath;
                    int intPathLoc = strPath.IndexOf(@"\");
                    if (intPathLoc != -1)
                    {
                        strPath = dirInfo.ToString() + strPath.Substring(intPathLoc) + @"\";
                    }
                    else
                    {
                        strPath = dirInfo.ToString() + @"\";
                    }

                    if (tvQueries.SelectedNode.Tag.ToString() == "Query" )
                    {
                        // Deletes the query's .exp file; File.Delete does not throw when the file
                        // is already gone.
                        File.Delete(strPath+tvQueries.SelectedNode.Text+".exp");                                
                    }
                    else
                    {
                        // Passing true removes the folder with every file and subfolder in it.
                        Directory.Delete(strPath+tvQueries.SelectedNode.Text,true);                
                    }
                    // The node is removed right away; the Deleted watcher event also reloads the
                    // whole tree.
                    tvQueries.SelectedNode.Remove();
                }
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
        }
        /// <summary>
        /// Opens the query builder on the selected query's file and then refreshes txtQuery with
        /// the first line it saved. The builder needs an ITable for its fields, so the table is
        /// resolved before the node is checked. If there is no usable map or table, nothing opens.
        /// </summary>
        private void menuItemModify_Click(object sender, System.EventArgs e)
        {
            IActiveView pActiveView = null;
            IMxDocument pMxDocument = null;
            object obj = null;
            ITable pTable = null;
            IFeatureLayer pFeatureLayer= null;
            IStandaloneTable pStandaloneTable= null;
            CAUtility caUtility = new CAUtility();
            StreamReader sr = null;
            IGeoFeatureLayer pGeoFLayer = null;
            IFeatureClass pAssocStats = null;
            IDisplayTable pDisplayTable = null;
           
            try
            {
                //Check to see if we have selected an active map.
                pMxDocument = (IMxDocument)m_app.Document;

                pActiveView = (IActiveView)pMxDocument.FocusMap;

                if (!(pActiveView is IMap))
                {
                    MessageBox.Show((string) _resManager.GetResource("CrimeAnalyst","ActiveMap"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    return;
                }
                
                //Get an instance of the selected table in the active map.
                obj = caUtility.GetUserTable(m_app);

                if(obj == null)
                {
	                return;
                }
           
                // Feature layers give their feature class as an ITable. Any other object is cast
                // as a standalone table, and the cast throws into the catch if it is neither.
                if(obj is IFeatureLayer)
                {
                    pFeatureLayer = (IFeatureLayer)obj;
                    // A geo feature layer supplies its DisplayFeatureClass, so the builder sees
                    // the fields the layer displays.
                    if(pFeatureLayer is IGeoFeatureLayer)
                    {
                    pGeoFLayer = (IGeoFeatureLayer)pFeatureLayer;
                    pAssocStats = pGeoFLayer.DisplayFeatureClass;
                    }
                    else 
                    {
                    pAssocStats = pFeatureLayer.FeatureClass;
                    }
                    pTable = (ITable)pAssocStats;
                }
                else
                {
                    pStandaloneTable = (IStandaloneTable)obj;
                    pDisplayTable = (IDisplayTable)pStandaloneTable;
                    pTable = pDisplayTable.DisplayTable;
                }

                //Make sure user has selected a query.
                if (tvQueries.SelectedNode.Tag.ToString() != "Query")
                {
                    // Non-query nodes end the method here silently, after the table has already
                    // been resolved.
                    return;
                }
                String strFilePath = tvQueries.SelectedNode.FullPath;
                //Make sure we are using user or standard directory info in the file path.
                DirectoryInfo dirInfo;
                // Same standard-or-user path mapping as tvQueries_AfterSelect; see the worked
                // example there.
                if(m_appSettings.StandardQueryDirectory != "")
                {
                    dirInfo = new DirectoryInfo(m_appSettings.StandardQueryDirectory);
                    if (strFilePath.StartsWith(dirInfo.Name ))
                    {
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }
                    else
                    {
                        dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }
                }
                else
                {
                    dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }

                // There is no separate file-not-found branch here, so a missing file reaches the
                // generic error message.
                sr = new StreamReader(strFilePath + ".exp", Encoding.Unicode);                                

                //Read the expression file and update the query message with the content.
                String strQuery = sr.ReadLine();
                if(strQuery == null) 
                {
                    sr.Close();
                    return;
                }
                sr.Close();
                
                //Launch Editor.
                frmCAQueryBuilder dialog = new frmCAQueryBuilder(pTable,(string) strQuery,strFilePath + ".exp",(string) _resManager.GetResource(c_resources, "ModifyQuery"));
                // The dialog's owner is the application's main window, taken from m_app.hWnd.
                WindowWrapper oWrapper = new WindowWrapper(new System.IntPtr(m_app.hWnd));
                // The dialog is modal, so the file can only be read again after the builder has
                // closed.
                dialog.ShowDialog(oWrapper);
                dialog.Close();
                dialog.Dispose();
                //Requery for latest expression.
                sr = new StreamReader(strFilePath + ".exp", Encoding.Unicode);                                
                // The file is read a second time so the box shows whatever the builder saved; an
                // empty file clears the box.
                strQuery = sr.ReadLine();
                if(strQuery == null) 
                {
                    txtQuery.Text = "";
                    sr.Close();
                    return;
                }
                sr.Close();
                txtQuery.Text = "WHERE " + strQuery;            
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
            finally
            {
                pActiveView = null;
                pMxDocument = null;
                obj = null;
                pTable = null;
                pFeatureLayer= null;
                pStandaloneTable= null;
                caUtility = null;
                sr = null;
                pGeoFLayer = null;
                pAssocStats = null;
                pDisplayTable = null;
            }
        }

        /// <summary>
        /// Opens an empty query builder whose save location is the selected user folder or the user
        /// root. Nodes with any other tag end the method silently. The watchers pick up the new
        /// file and refresh the tree.
        /// </summary>
        private void menuItemNewQuery_Click(object sender, System.EventArgs e)
        {
            IActiveView pActiveView = null;
            IMxDocument pMxDocument = null;
            object obj = null;
            ITable pTable = null;
            IFeatureLayer pFeatureLayer= null;
            IStandaloneTable pStandaloneTable= null;
            CAUtility caUtility = new CAUtility();
            IGeoFeatureLayer pGeoFLayer = null;
            IFeatureClass pAssocStats = null;
            IDisplayTable pDisplayTable = null;
            
            try
            {
                //Check to see if we have selected an active map.
                pMxDocument = (IMxDocument)m_app.Document;
                pActiveView = (IActiveView)pMxDocument.FocusMap;

                if (!(pActiveView is IMap))
                {
                    MessageBox.Show((string) _resManager.GetResource("CrimeAnalyst","ActiveMap"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    return;
                }

                //Get an instance of the selected table in the active map.
                obj = caUtility.GetUserTable(m_app);

                if(obj == null)
                {
                    return;
                }
                if(obj is IFeatureLayer)
                {
                    pFeatureLayer = (IFeatureLayer)obj;
                    if(pFeatureLayer is IGeoFeatureLayer)
                    {
                    pGeoFLayer = (IGeoFeatureLayer)pFeatureLayer;
                    pAssocStats = pGeoFLayer.DisplayFeatureClass;
                    }
                    else 
                    {
                    pAssocStats = pFeatureLayer.FeatureClass;
                    }
                    pTable = (ITable)pAssocStats;
                }
                else
                {
                    pStandaloneTable = (IStandaloneTable)obj;
                    pDisplayTable = (IDisplayTable)pStandaloneTable;
                    pTable = pDisplayTable.DisplayTable;
                }

                //Make sure user has selected a folder.
                if (tvQueries.SelectedNode.Tag.ToString() != "Folder" & tvQueries.SelectedNode.Tag.ToString() != "User" )
                {
                    // The non-short-circuit "&" evaluates both tag tests; only "Folder" and "User"
                    // nodes continue.
                    return;
                }

                String strFilePath = tvQueries.SelectedNode.FullPath;
                

                //Always saving to user directory.
                DirectoryInfo dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                // Example: "User Queries\Theft" becomes user folder + "\Theft"; the root alone,
                // with no backslash, becomes the user folder itself. There is no trailing slash
                // and no file name.
                int intPathLoc = strFilePath.IndexOf(@"\");
                if (intPathLoc != -1)
                {
                    strFilePath = dirInfo.ToString() + strFilePath.Substring(intPathLoc);
                }
                else
                {
                    strFilePath = dirInfo.ToString();
                }

                //Launch Editor.
                frmCAQueryBuilder dialog = new frmCAQueryBuilder(pTable,"",strFilePath,(string) _resManager.GetResource(c_resources,"NewQuery"));                                
                // The dialog's owner is the application's main window, as in menuItemModify_Click.
                WindowWrapper oWrapper = new WindowWrapper(new System.IntPtr(m_app.hWnd));
                dialog.ShowDialog(oWrapper);
                if(dialog!=null)
                {
                    String filename = dialog.FinalSavePath;
                }
                dialog.Close();
                dialog.Dispose();
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
            finally
            {
                pActiveView = null;
                pMxDocument = null;
                obj = null;
                pTable = null;
                pFeatureLayer= null;
                pStandaloneTable= null;
                caUtility = null;
                pGeoFLayer = null;
                pAssocStats = null;
                pDisplayTable = null;
            }
        }

        /// <summary>
        /// Opens the query builder pre-filled with the selected query's clause. Unlike Modify, it
        /// passes an empty path, so the builder is not tied to the source file. The source is
        /// resolved in the same way as Modify, from either the standard or the user folder.
        /// </summary>
        private void menuItemNewQueryBasedonExisting_Click(object sender, System.EventArgs e)
        {
            IActiveView pActiveView = null;
            IMxDocument pMxDocument = null;
            object obj = null;
            ITable pTable = null;
            IFeatureLayer pFeatureLayer= null;
            IStandaloneTable pStandaloneTable= null;
            CAUtility caUtility = new CAUtility();
            StreamReader sr=null;
            IGeoFeatureLayer pGeoFLayer = null;
            IFeatureClass pAssocStats = null;
            IDisplayTable pDisplayTable = null;

            try
            {
                //Check to see if we have selected an active map.
                pMxDocument = (IMxDocument)m_app.Document;
                pActiveView = (IActiveView)pMxDocument.FocusMap;

                if (!(pActiveView is IMap))
                {
                    MessageBox.Show((string) _resManager.GetResource("CrimeAnalyst","ActiveMap"),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
                    return;
                }
                
                //Get an instance of the selected table in the active map.
                obj = caUtility.GetUserTable(m_app);

                if(obj == null)
                {
                    return;
                }
                
                if(obj is IFeatureLayer)
                {
                    pFeatureLayer = (IFeatureLayer)obj;
                    if(pFeatureLayer is IGeoFeatureLayer)
                    {
                    pGeoFLayer = (IGeoFeatureLayer)pFeatureLayer;
                    pAssocStats = pGeoFLayer.DisplayFeatureClass;
                    }
                    else 
                    {
                    pAssocStats = pFeatureLayer.FeatureClass;
                    }
                    pTable = (ITable)pAssocStats;
                }
                else
                {
                    pStandaloneTable = (IStandaloneTable)obj;
                    pDisplayTable = (IDisplayTable)pStandaloneTable;
                    pTable = pDisplayTable.DisplayTable;
                }

                //Make sure user has selected a query.
                if (tvQueries.SelectedNode.Tag.ToString() != "Query")
                {
                    return;
                }
                String strFilePath = tvQueries.SelectedNode.FullPath;
                //Make sure we are using user or standard directory info in the file path.
                DirectoryInfo dirInfo;
                if(m_appSettings.StandardQueryDirectory != "")
                {
                    dirInfo = new DirectoryInfo(m_appSettings.StandardQueryDirectory);
                    if (strFilePath.StartsWith(dirInfo.Name ))
                    {
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }
                    else
                    {
                        dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                        strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                    }
                }
                else
                {
                    dirInfo = new DirectoryInfo(m_appSettings.UserQueryDirectory);
                    strFilePath = dirInfo.ToString() + strFilePath.Substring(strFilePath.IndexOf(@"\"));
                }

                // A missing file goes to the generic catch, as in menuItemModify_Click.
                sr = new StreamReader(strFilePath + ".exp", Encoding.Unicode);                                
                //Read the expression file and update the query message with the content.
                String strQuery = sr.ReadLine();
                if(strQuery == null) 
                {
                    sr.Close();
                    return;
                }

                sr.Close();
                
                //Launch Editor.
                frmCAQueryBuilder dialog = new frmCAQueryBuilder(pTable,(string) strQuery,"",(string) _resManager.GetResource(c_resources,"NewQueryExisting"));                                
                // This dialog's owner is this control, not the application window.
                dialog.ShowDialog(this);
                if(dialog !=null)
                {
                    string strFilePath1 = dialog.FinalSavePath;
                }
                dialog.Close();
                dialog.Dispose();
                // After the dialog closes, focus is handed back to the application window through
                // the user32 SetFocus import below.
                SetFocus(m_app.hWnd);
                
            }
            catch(Exception Ex)
            {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ Ex.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
            finally
            {
                pActiveView = null;
                pMxDocument = null;
                obj = null;
                pTable = null;
                pFeatureLayer= null;
                pStandaloneTable= null;
                caUtility = null;
                sr = null;
                pGeoFLayer = null;
                pAssocStats = null;
                pDisplayTable = null;
            }
        }

        //DLL for setting window focus.
        [DllImport("user32", EntryPoint = "SetFocus")]
        public static extern int SetFocus (int hwnd );

        
        //This handles the changing of the query folders in the configuration settings.
        private void frmConfig_ConfigurationChanged()
        {
            //User had changed query folders in the configuration file.
            m_appSettings.LoadAppSettings();
            // Reloads the settings, then rebuilds the tree and moves the watchers to the new
            // folders, in the same order as the constructor. This handler has no try/catch, so
            // failures go back to the caller of the event.
            CAExecuteQueryHelper.GetItems(ref tvQueries,m_appSettings.StandardQueryDirectory, m_appSettings.UserQueryDirectory,"");

            // The watchers follow the newly loaded folders.
            WatchFolder(fileSystemWatcher1, m_appSettings.StandardQueryDirectory);
            WatchFolder(fileSystemWatcher2, m_appSettings.UserQueryDirectory);
        }

        // Points a watcher at a query folder, at start and when the folders change; an empty setting
        // leaves it off.
        private void WatchFolder(FileSystemWatcher watcher, string folder)
        {
            // Disabling first stops events while the path is changed; an empty setting returns
            // here and leaves the watcher off.
            watcher.EnableRaisingEvents = false;
            if (folder == "")
                return;
            // On Windows the separator is already a backslash, so the path stays the same there.
            watcher.Path = folder.Replace('\\', Path.DirectorySeparatorChar);
            watcher.IncludeSubdirectories = true;
            // Removing the handler before adding it keeps exactly one Created subscription when
            // this runs again after a configuration change; removing a handler that is not
            // attached has no effect.
            watcher.Created -= new FileSystemEventHandler(watcher_Created);
            watcher.Created += new FileSystemEventHandler(watcher_Created);
            watcher.EnableRaisingEvents = true;
        }

        //This will get called when a query file or folder is renamed/deleted/created 
        //in the user directory.
        private void fileSystemWatcher2_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            // Every watcher event rebuilds the whole tree, so one recursive delete or move can
            // cause several reloads in a row.
            CAExecuteQueryHelper.GetItems(ref tvQueries,m_appSettings.StandardQueryDirectory, m_appSettings.UserQueryDirectory,"");            
            //Refresh Dock Win.
            RefreshDockWin();
        }

        private void fileSystemWatcher2_Deleted(object sender, System.IO.FileSystemEventArgs e)
        {
            CAExecuteQueryHelper.GetItems(ref tvQueries,m_appSettings.StandardQueryDirectory, m_appSettings.UserQueryDirectory,"");
            //Refresh Dock Win.
            RefreshDockWin();
        }
        /// <summary>
        /// Shared by both watchers; a new file or folder in either query folder reloads the tree
        /// and redraws the dock window.
        /// </summary>
        private void watcher_Created(object sender, System.IO.FileSystemEventArgs e)
        {
            CAExecuteQueryHelper.GetItems(ref tvQueries,m_appSettings.StandardQueryDirectory, m_appSettings.UserQueryDirectory,"");
            //Refresh Dock Win.
            RefreshDockWin();
        }
        #endregion
        //End of User interface event handlers 
        
        #region User defined methods
        private void UpdateMenuItems()
        {
            // Overwrites the designer texts with resource strings; Modify and New Query use the
            // same keys as the builder dialog titles.
            menuItemExecute.Text = (string)_resManager.GetResource(c_resources,"menuItemExecute");
            menuItemModify.Text = (string)_resManager.GetResource(c_resources,"ModifyQuery");
            menuItemRename.Text = (string)_resManager.GetResource(c_resources,"menuItemRename");
            menuItemDelete.Text = (string)_resManager.GetResource(c_resources,"menuItemDelete");
            menuItemNewQuery.Text = (string)_resManager.GetResource(c_resources,"NewQuery");
            menuItemNewQueryBasedonExisting.Text = (string) _resManager.GetResource(c_resources,"NewQueryExisting");

        }
        private void AddSelectionMethods()
        {
            // Clearing first means a second call would not list the methods twice.
            cboSelMethod.Items.Clear();

            cboSelMethod.Items.AddRange(new object[]  {(string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodNew"),
                                                            (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodAdd"),
                                                            (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodRem"),
                                                            (string) _resManager.GetResource("CrimeAnalyst","DateSelect_SelMethodAnd")});
            // New selection, the first item, is the default; with the DropDownList style, the text
            // is always one of the four strings above.
            cboSelMethod.SelectedIndex = 0;
        }

        /// <summary>
        /// Forces the dock window to redraw by hiding and showing it again, through the
        /// application's dockable-window manager. Any failure shows the generic error message.
        /// </summary>
        private void RefreshDockWin()
        {
            ESRI.ArcGIS.Framework.IDockableWindowManager pDockWinMan = null;
            UID dockWinID = null;

            try
            {
                pDockWinMan = (IDockableWindowManager)m_app;

                //Create the dock window id to reference to refresh thedockable window.
                dockWinID = new UIDClass();
                // The dock window is looked up by this fixed UID value.
                dockWinID.Value = "{117a4fbd-47de-40c1-8b66-d3da38967299}";

                IDockableWindow pDocWin = pDockWinMan.GetDockableWindow(dockWinID);

                //Refresh Dockable Window.
                pDocWin.Show(false);
                // The window is hidden and then shown again, which makes it repaint with the
                // reloaded tree.
                pDocWin.Show(true);                
            }
            catch (Exception e)
            {MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage")+" "+ (string) _resManager.GetResource("CrimeAnalyst","ShortTitle") +".\n"+ e.ToString(),(string) _resManager.GetResource("CrimeAnalyst","ShortTitle"));
            }
            finally
            {
                pDockWinMan = null;
                dockWinID = null;
            }
        }
        #endregion
      
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucCAQueryWindow));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.txtQuery = new System.Windows.Forms.TextBox();
            this.lblSelMethod = new System.Windows.Forms.Label();
            this.cboSelMethod = new System.Windows.Forms.ComboBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tvQueries = new System.Windows.Forms.TreeView();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItemExecute = new System.Windows.Forms.MenuItem();
            this.menuItemModify = new System.Windows.Forms.MenuItem();
            this.menuItemRename = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemNewQuery = new System.Windows.Forms.MenuItem();
            this.menuItemNewQueryBasedonExisting = new System.Windows.Forms.MenuItem();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.fileSystemWatcher2 = new System.IO.FileSystemWatcher();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher2)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // txtQuery
            // 
            resources.ApplyResources(this.txtQuery, "txtQuery");
            this.txtQuery.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtQuery.Name = "txtQuery";
            this.txtQuery.ReadOnly = true;
            this.txtQuery.TextChanged += new System.EventHandler(this.txtQuery_TextChanged);
            // 
            // lblSelMethod
            // 
            resources.ApplyResources(this.lblSelMethod, "lblSelMethod");
            this.lblSelMethod.Name = "lblSelMethod";
            // 
            // cboSelMethod
            // 
            resources.ApplyResources(this.cboSelMethod, "cboSelMethod");
            this.cboSelMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSelMethod.Name = "cboSelMethod";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tvQueries
            // 
            resources.ApplyResources(this.tvQueries, "tvQueries");
            this.tvQueries.ContextMenu = this.contextMenu1;
            this.tvQueries.ImageList = this.imageList1;
            this.tvQueries.LabelEdit = true;
            this.tvQueries.Name = "tvQueries";
            this.tvQueries.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvQueries_AfterLabelEdit);
            this.tvQueries.DoubleClick += new System.EventHandler(this.tvQueries_DoubleClick);
            this.tvQueries.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvQueries_AfterSelect);
            this.tvQueries.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvQueries_MouseDown);
            this.tvQueries.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvQueries_BeforeLabelEdit);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemExecute,
            this.menuItemModify,
            this.menuItemRename,
            this.menuItemDelete,
            this.menuItemNewQuery,
            this.menuItemNewQueryBasedonExisting});
            // 
            // menuItemExecute
            // 
            this.menuItemExecute.Index = 0;
            resources.ApplyResources(this.menuItemExecute, "menuItemExecute");
            this.menuItemExecute.Click += new System.EventHandler(this.menuItemExecute_Click);
            // 
            // menuItemModify
            // 
            this.menuItemModify.Index = 1;
            resources.ApplyResources(this.menuItemModify, "menuItemModify");
            this.menuItemModify.Click += new System.EventHandler(this.menuItemModify_Click);
            // 
            // menuItemRename
            // 
            this.menuItemRename.Index = 2;
            resources.ApplyResources(this.menuItemRename, "menuItemRename");
            this.menuItemRename.Click += new System.EventHandler(this.menuItemRename_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Index = 3;
            resources.ApplyResources(this.menuItemDelete, "menuItemDelete");
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemNewQuery
            // 
            this.menuItemNewQuery.Index = 4;
            resources.ApplyResources(this.menuItemNewQuery, "menuItemNewQuery");
            this.menuItemNewQuery.Click += new System.EventHandler(this.menuItemNewQuery_Click);
            // 
            // menuItemNewQueryBasedonExisting
            // 
            this.menuItemNewQueryBasedonExisting.Index = 5;
            resources.ApplyResources(this.menuItemNewQueryBasedonExisting, "menuItemNewQueryBasedonExisting");
            this.menuItemNewQueryBasedonExisting.Click += new System.EventHandler(this.menuItemNewQueryBasedonExisting_Click);
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // fileSystemWatcher2
            // 
            this.fileSystemWatcher2.EnableRaisingEvents = true;
            this.fileSystemWatcher2.SynchronizingObject = this;
            this.fileSystemWatcher2.Renamed += new System.IO.RenamedEventHandler(this.fileSystemWatcher2_Renamed);
            this.fileSystemWatcher2.Deleted += new System.IO.FileSystemEventHandler(this.fileSystemWatcher2_Deleted);
            // 
            // ucCAQueryWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtQuery);
            this.Controls.Add(this.lblSelMethod);
            this.Controls.Add(this.cboSelMethod);
            this.Controls.Add(this.tvQueries);
            this.Name = "ucCAQueryWindow";
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
       //End of Windows Designer generated code
    }
}
