using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Specialized;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Carto;
using ZALLETIA.CrimeAnalyst.Core;


namespace ZALLETIA.CrimeAnalyst.Tools
{
	/// <summary>
	/// This class provides access to the base level ArcGIS functionality 
	/// of the CrimeAnalyst Execute Query Command.
	/// </summary>
	public static class CAExecuteQueryHelper
	{
		#region Class Constants

        private const string c_queryResources = "Queries";

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Returns a Selection Set from a Display Table
		/// </summary>
		/// <param name="qString">The Query</param>
		/// <param name="dispTab">The Display Table</param>
		public static ISelectionSet CreateSelectionSet( string qString , IDisplayTable dispTab )
		{
			IQueryFilter queryFilter = null;	
			IScratchWorkspaceFactory scratchWorkspaceFactory = null;
			IWorkspace scratchWorkspace = null;

			try
			{
				queryFilter = new QueryFilterClass();
				queryFilter.WhereClause = qString;

				scratchWorkspaceFactory = new ScratchWorkspaceFactoryClass();
				scratchWorkspace = scratchWorkspaceFactory.CreateNewScratchWorkspace();

				// The snapshot selection is built in a new scratch workspace, so the result is a
				// detached copy of the matching IDs and later edits to the display table do not
				// change it.
				return dispTab.SelectDisplayTable( queryFilter , esriSelectionType.esriSelectionTypeSnapshot , esriSelectionOption.esriSelectionOptionNormal , scratchWorkspace );
			}
			finally
			{
				queryFilter = null;	
				scratchWorkspaceFactory = null;
				scratchWorkspace = null;
			}
		}

		/// <summary>
		/// Returns a Selection Set from a Table
		/// </summary>
		/// <param name="qString">The Query</param>
		/// <param name="table">The Table</param>
		public static ISelectionSet CreateSelectionSet( string qString , ITable table )
		{
			IQueryFilter queryFilter = null;
			IScratchWorkspaceFactory scratchWorkspaceFactory = null;
			IWorkspace scratchWorkspace = null;

			try 
			{
				queryFilter = new QueryFilterClass();
				queryFilter.WhereClause = qString;

				scratchWorkspaceFactory = new ScratchWorkspaceFactoryClass();
				scratchWorkspace = scratchWorkspaceFactory.CreateNewScratchWorkspace();

				// Same as the display table overload, but the where clause runs against the raw
				// table rather than the joined display table, so field names in the query must
				// match the table itself.
				return table.Select( queryFilter , esriSelectionType.esriSelectionTypeSnapshot , esriSelectionOption.esriSelectionOptionNormal , scratchWorkspace );
			} 
			finally
			{
				queryFilter = null;
				scratchWorkspaceFactory = null;
				scratchWorkspace = null;
			}
		}

		/// <summary>
		/// Selects Records
		/// </summary>
		/// <param name="featSel">An IFeatureSelection</param>
		/// <param name="qString">The Query String</param>
		/// <param name="dispTab">The Display Table</param>
		/// <param name="combine">Method Of Selection</param>
		public static void SelectRecords( ref IFeatureSelection featSel , string qString , ref IDisplayTable dispTab , string combine )
		{
			ISelectionSet selSet = null;
			IEnumIDs enumId1 = null;
			IEnumIDs enumId2 = null;
			IFeatureIDSet featureSet1 = null;
			IFeatureIDSet featureSet2 = null;
		
			try 
			{
				// Get the filtered selection set
				selSet = CreateSelectionSet( qString , dispTab );

				// The combine string is matched exactly and case-sensitively; any value other than
				// ADD, REMOVE, NEW or AND falls through to the final branch and clears the
				// selection.
				if( combine == "ADD" )
				{
					// Add to the current selection
					if( selSet.Count > 0 )
					{
						enumId1 = selSet.IDs;
				
						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						// Next returns -1 once the enumerator is exhausted, which ends the loop;
						// an ID of -1 can never be added to the set.
						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						// Members comes back as an untyped array, so it is copied into an int
						// array before passing its first element by ref as the start of the buffer
						// AddList reads.
						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						// The Count > 0 guard above matters here: with an empty array,
						// featureIDs[0] would throw IndexOutOfRangeException.
						featSel.SelectionSet.AddList( featureSet1.Count , ref featureIDs[0] );
					}
				}
				else if( combine == "REMOVE" )
				{
					// Remove all records in the filter from current selection
					if( selSet.Count > 0 )
					{
						enumId1 = selSet.IDs;
				
						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						featSel.SelectionSet.RemoveList( featureSet1.Count , ref featureIDs[0] );
					}
				}
				else if( combine == "NEW" ) 
				{
					// Clear all selection and add again
					featSel.Clear();

					if( selSet.Count > 0 )
					{
						enumId1 = selSet.IDs;
				
						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						featSel.SelectionSet.AddList( featureSet1.Count , ref featureIDs[0] );
					}
				}
				else if( combine == "AND" )
				{
					if( selSet.Count > 0 )
					{
						// Get the selected filter records
						enumId1 = selSet.IDs;

						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						// Sort the ids so that they can be binary searched
						// This has to be done because the ArcObjects enumerator is only forward only
						Array.Sort( featureIDs );

						// This walks the current layer selection once and keeps only the IDs also
						// in the filter, giving the intersection of the two sets.
						enumId2 = featSel.SelectionSet.IDs;

						featureSet2 = new FeatureIDSetClass();

						int id2 = enumId2.Next();
						while( id2 != -1 )
						{
							// Old Binary search replaced by Array search .. CA-701
							// Use the sorted number list to search through, more memory consuming but
							// it will eat a low
							if( Array.BinarySearch( featureIDs , id2 ) >= 0 ) featureSet2.Add( id2 );
							id2 = enumId2.Next();
						}

						if( featureSet2.Count > 0 )
						{
							Array idsArray2 = ( Array ) featureSet2.Members;
							int [] featureIDs2 = new int[featureSet2.Count];

							idsArray2.CopyTo( featureIDs2 , 0 );
							// The kept IDs are copied out before clearing, because Clear empties
							// the selection set that enumId2 was reading from.
							featSel.Clear();
							featSel.SelectionSet.AddList( featureSet2.Count , ref featureIDs2[0] );
						}
						else
						{
							featSel.Clear();
						}
					}
					else 
					{
						// When the filter matches nothing, the intersection is empty, so the
						// selection is cleared.
						featSel.Clear();
					}
				}
				else 
				{
					featSel.Clear();
				}
			} 
			finally
			{
				selSet = null;
				enumId1 = null;
				enumId2 = null;
				featureSet1 = null;
				featureSet2 = null;
			}
		}
		
		/// <summary>
		/// Selects Table Records
		/// </summary>
		/// <param name="tabSel">An ITableSelection</param>
		/// <param name="qString">The Query String</param>
		/// <param name="table">The Table</param>
		/// <param name="combine">Method Of Selection</param>
		public static void SelectTableRecords( ref ITableSelection tabSel , string qString , ref ITable table , string combine )
		{
			ISelectionSet selSet = null;
			IEnumIDs enumId1 = null;
			IEnumIDs enumId2 = null;
			IFeatureIDSet featureSet1 = null;
			IFeatureIDSet featureSet2 = null;
		
			try 
			{
				// Get the filtered selection set
				selSet = CreateSelectionSet( qString , table );

				if( combine == "ADD" )
				{
					// Add to the current selection
					if( selSet.Count > 0 )
					{
						enumId1 = selSet.IDs;
				
						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						tabSel.SelectionSet.AddList( featureSet1.Count , ref featureIDs[0] );
					}
				}
				else if ( combine == "REMOVE" )
				{
					// Remove all records in the filter from current selection
					if( selSet.Count > 0 )
					{
						enumId1 = selSet.IDs;
				
						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						tabSel.SelectionSet.RemoveList( featureSet1.Count , ref featureIDs[0] );
					}
				}
				else if ( combine == "NEW" )
				{
					// Clear all selection and add again
					tabSel.Clear();

					if( selSet.Count > 0 )
					{
						enumId1 = selSet.IDs;
				
						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						tabSel.SelectionSet.AddList( featureSet1.Count , ref featureIDs[0] );
					}
				}
				else if( combine == "AND" )
				{
					if( selSet.Count > 0 )
					{
						// Get the selected filter records
						enumId1 = selSet.IDs;

						// Create a featureidset and pass that to addlist - CA-1294
						// This means we do not need to care about what feature class the
						// id's refer to, nor what the value of the id is
						featureSet1 = new FeatureIDSetClass();

						int id1 = enumId1.Next();
						while( id1 != -1 )
						{
							featureSet1.Add( id1 );
							id1 = enumId1.Next();
						}

						Array idsArray = ( Array ) featureSet1.Members;
						int[] featureIDs = new int[featureSet1.Count];

						idsArray.CopyTo( featureIDs , 0 );
						// Sort the ids so that they can be binary searched
						// This has to be done because the ArcObjects enumerator is only forward only
						Array.Sort( featureIDs );

						// As in SelectRecords, this intersects with the current table selection,
						// and the Array.Sort above must run before it.
						enumId2 = tabSel.SelectionSet.IDs;

						featureSet2 = new FeatureIDSetClass();

						int id2 = enumId2.Next();

						while( id2 != -1 )
						{
							// Old Binary search replaced by Array search .. CA-701
							// Use the sorted number list to search through, more memory consuming but
							// it will eat a low
							if( Array.BinarySearch( featureIDs , id2 ) >= 0 ) featureSet2.Add( id2 );
							id2 = enumId2.Next();
						}

						if( featureSet2.Count > 0 )
						{
							Array idsArray2 = ( Array ) featureSet2.Members;
							int[] featureIDs2 = new int[featureSet2.Count];

							idsArray2.CopyTo( featureIDs2 , 0 );
							tabSel.Clear();
							tabSel.SelectionSet.AddList( featureSet2.Count , ref featureIDs2[0] );
						}
						else
						{
							tabSel.Clear();
						}
					}
					else 
					{
						tabSel.Clear();
					}
				}
				else 
				{
					tabSel.Clear();
				}
			}
			finally
			{
				selSet = null;
				enumId1 = null;
				enumId2 = null;
				featureSet1 = null;
				featureSet2 = null;
			}
		}
		
		/// <summary>
		/// Returns a sorted collection of all the queries in the directories
		/// </summary>
		/// <param name="standardQueryDirectory"></param>
		/// <param name="userQueryDirectory"></param>
		/// <returns>List of queries</returns>
		public static StringCollection GetQueries( string standardQueryDirectory , string userQueryDirectory )
		{
			//create a string collection
			StringCollection queries = new StringCollection();

			// Standard Query Directory
			if( ( standardQueryDirectory != null ) && ( standardQueryDirectory.Length > 0 ) )
			{
				// A null or empty directory is skipped, and a missing directory is skipped without
				// error, unlike GetItems, which throws.
				DirectoryInfo standardDirectory = new DirectoryInfo( @"" + standardQueryDirectory );

				if( standardDirectory.Exists )
				{
                    // Entries are prefixed with the localized root node text, and
                    // GetFilePathOfQuery relies on that same prefix to tell standard queries from
                    // user ones.
                    string dirName = ( string ) CAResourceManager.Instance.GetResource( c_queryResources, "TreeNodeText" );
					RecurseDirectories( ref queries , standardDirectory , dirName );
				}
			}
			
			// User Query Directory
			if( ( userQueryDirectory != null ) && ( userQueryDirectory.Length > 0 ) )
			{
				DirectoryInfo userDirectory = new DirectoryInfo( @"" + userQueryDirectory );

				if( userDirectory.Exists )
				{
                    string userDirName = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "TreeNodeText2" );
                    RecurseDirectories( ref queries, userDirectory, userDirName );
				}
			}

			return queries;
		}

		/// <summary>
		/// Returns the string of the query text from a filepath
		/// </summary>
		/// <param name="filepath">Path To Query</param>
		/// <returns>A String of the Query</returns>
		public static string GetQueryTextFromPath( string filepath )
		{
			string queryString = "";

			try
			{
				// The caller passes a path without the extension. The file is read as UTF-16
				// (Encoding.Unicode), and only its first line is taken as the where clause.
				using( StreamReader sr = new StreamReader( filepath + ".exp" , System.Text.Encoding.Unicode ) )
				{
					// Read the first line
					queryString = sr.ReadLine();

					// A null line means the file is empty, which is reported as a bad expression
					// file rather than returning an empty query.
					if( queryString == null )
					{
                        sr.Close();
                        string message = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "ExpressionFile" );
                        throw new CAToolsException( message );
					}

					// Close the connection
					sr.Close();
				}

				return queryString;
			}
			catch( FileNotFoundException )
			{
                string message = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "QueryNotFound1" );
                throw new CAToolsException( message );
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Returns a collection of all the queries in the directory and all sub-directories
		/// </summary>
		/// <param name="queries">Collection of strings containing the file paths of the queries</param>
		/// <param name="dir">Directory with the queries in it</param>
		/// <param name="path">The path of the name in tree</param>
		static void RecurseDirectories( ref StringCollection queries , DirectoryInfo dir , string path )
		{
			// Subdirectories are added before the files in this folder, so nested queries appear
			// ahead of files at the same level.
			DirectoryInfo[] directories = dir.GetDirectories();

			if( directories.GetLength(0) > 0 )
			{
				foreach( DirectoryInfo d in directories )
				{
					RecurseDirectories( ref queries , d , path + "\\" + d.Name );
				}
			}

			// Get all the expression files in the current directory
			FileInfo[] files = dir.GetFiles( "*.exp" );

			if( files.GetLength( 0 ) > 0 )
			{
				foreach( FileInfo f in files )
				{
					// Strip the .exp extension
					string fname = f.Name.Replace( ".exp" , "" );
					queries.Add( path + "\\" + fname );
				}
			}
		}

		/// <summary>
		/// Returns a shortfilepath to the query
		/// </summary>
		/// <param name="standardQueryDirectory">A Standard Query Directory</param>
		/// <param name="userQueryDirectory">A User Query Directory</param>
		/// <param name="filepath">The Full Filepath To The Query</param>
		/// <returns>The shortfilepath</returns>
		public static String GetFilePathOfQuery( string standardQueryDirectory , string userQueryDirectory , string filepath )
		{
			string shortfilepath;

			if( ( standardQueryDirectory != null ) && ( standardQueryDirectory.Length > 0 ) )
			{
				DirectoryInfo standardDirectory = new DirectoryInfo( @"" + standardQueryDirectory );
                // Tree paths look like "<root text>\sub\name". Everything from the first backslash
                // on is appended to the chosen root directory, so "Standard\x\q" maps to
                // "<standardDir>\x\q".
                if( filepath.StartsWith( ( string )CAResourceManager.Instance.GetResource( c_queryResources, "TreeNodeText" ) ) )
				{
					// This assumes the tree path contains a backslash; if it has none, IndexOf
					// returns -1 and Substring throws.
					shortfilepath = standardDirectory.ToString() + filepath.Substring( filepath.IndexOf("\\") );
				}
				else
				{
					DirectoryInfo userDirectory = new DirectoryInfo( @"" + userQueryDirectory );
					shortfilepath = userDirectory.ToString() + filepath.Substring(filepath.IndexOf("\\"));
				}
			}
			else
			{
				DirectoryInfo userDirectory = new DirectoryInfo( @"" + userQueryDirectory );
				shortfilepath = userDirectory.ToString() + filepath.Substring( filepath.IndexOf( "\\" ) );
			}
			return shortfilepath;
		}

		/// <summary>
		/// Returns the items from the standard and user query directories provided
		/// Adds them to a TreeView component
		/// </summary>
		/// <param name="tvQueries">The TreeView to hold all the query root directories and all queries in them</param>
		/// <param name="standardQueryDirectory">Standard Root Query Directory Path</param>
		/// <param name="userQueryDirectory">User Root Query Directory Path</param>
		/// <param name="showPath">Shows the selected path</param>
		public static void GetItems( ref TreeView tvQueries , string standardQueryDirectory , string userQueryDirectory , string showPath ) 
		{
			tvQueries.Nodes.Clear();

			// Standard Query Directory
			if( standardQueryDirectory != "" )
			{
				DirectoryInfo standardDirectory = new DirectoryInfo( @"" + standardQueryDirectory );

				if( standardDirectory.Exists )
				{
					TreeNode tn = new TreeNode( standardDirectory.Name , 0 , 0 );
					tn.Tag = "Standard";
                    tn.Text = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "TreeNodeText" );

					tvQueries.Nodes.Add( tn );
					// The standard tree is passed an empty showPath, so only a query under the
					// user directory can be preselected.
					RecurseDirectories( standardDirectory , tn , 0 , "");
				}
				else
				{
                    string message = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "StandardDirNotExist" );
					throw new CACoreException( message );
				}
			}

			// User Query Directory
			if( userQueryDirectory != "" )
			{
				DirectoryInfo userDirectory = new DirectoryInfo( @"" + userQueryDirectory );

				if( userDirectory.Exists )
				{
					TreeNode tn = new TreeNode( userDirectory.Name , 1 , 1 );
					tn.Tag = "User";
                    tn.Text = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "TreeNodeText2" );

					tvQueries.Nodes.Add( tn );
					// Image indexes are 0 for standard, 1 for user and 2 for queries. Folders
					// inherit their root's index, and the Tag strings distinguish node kinds.
					RecurseDirectories( userDirectory , tn , 1 , showPath );
				}
				else
				{
                    string message = ( string )CAResourceManager.Instance.GetResource( c_queryResources, "UserDirNotExist" );
					throw new CACoreException( message );
				}
			}
		}

		/// <summary>
		/// Recursively adds trees from nodes to the TreeView
		/// </summary>
		/// <param name="dir">Directory with all the queries in it</param>
		/// <param name="currentNode">Current Node of the TreeView</param>
		/// <param name="imageIndex">Representing the type of information that the node holds</param>
		/// <param name="showPath">Shows the selected path</param>
		static void RecurseDirectories( DirectoryInfo dir , TreeNode currentNode , int imageIndex , string showPath )
		{
			DirectoryInfo[] directories = dir.GetDirectories();

			if( directories.GetLength(0) > 0 )
			{
				foreach( DirectoryInfo d in directories )
				{
					TreeNode tn = new TreeNode( d.Name , imageIndex , imageIndex );
					tn.Tag = "Folder";
					currentNode.Nodes.Add( tn );
					RecurseDirectories( d , tn , imageIndex , showPath );
				}
			}

			// Get all the expression files in the current directory
			FileInfo[] files = dir.GetFiles("*.exp");

			if( files.GetLength( 0 ) > 0 )
			{
				foreach( FileInfo f in files )
				{
					TreeNode tn = new TreeNode( f.Name.Replace( ".exp" , "" ) , 2 , 2 );
					tn.Tag = "Query";
					currentNode.Nodes.Add( tn );

					// showPath is compared with the file's full path, including the .exp
					// extension, using an exact, case-sensitive match.
					if( f.FullName == showPath )
					{
						tn.EnsureVisible();
						// currentNode is already attached to the TreeView at this point, so
						// TreeView is not null.
						currentNode.TreeView.SelectedNode = tn;
					}
				}
			}
		}

		#endregion
	}
}
