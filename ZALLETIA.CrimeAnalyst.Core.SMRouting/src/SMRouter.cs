/*
 * Wraps an ArcObjects street-network router to solve routes between points and return each route
 * as a polyline with its total time. The constructor builds the router from a path, then sets the
 * highway priority and the network attribute used for costs. Both public FindRoute overloads
 * project the input points into the router's coordinate system, turn each point into a stop, and
 * pass the stops to the private FindRoute. That method solves the route and rebuilds the shape
 * through GetRoutePathShape. Failures show a message box and return null, apart from stop
 * creation, which returns null without a message. Two static helpers find the first SDC network
 * dataset in the focus map and build its ".rs" browse path.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;

namespace ZALLETIA.CrimeAnalyst.Core.SMRouting
{
	/// <summary>
	/// The CASMRouter class is used to manage the actual covered SMROuter which provides Routing feature from ESRI's SMRouter
	/// </summary>
	public class SMRouter
	{
		#region Enumerations
		/// <summary>
		/// time is 0 and length is 1; the other four names are aliases of these two values.
		/// </summary>
		public enum RouteType
		{
			time = 0,
			length = 1,
			Node_To_Node_Drive_Time = time, route_time = time, Node_To_Node_Length = length, route_length = length
		};
		#endregion
        #region Constructors

        public SMRouter(string routerPath, short highwaysPriority, RouteType routeType)
		{	
			try
			{	
				ISMRouterFactory routerFactoryTmp = new SMRouterFactoryClass();
				// Every later call goes through m_router, so when the factory returns null the
				// constructor stops here and ISRouterValid reports false.
				m_router = routerFactoryTmp.CreateRouter(routerPath);
				if ( m_router == null )
					return;
				
				(((ISMRoadPreferences)m_router.Preferences)[esriSMRoadType.esriSMRoadHighway]) = highwaysPriority;

				// Only time (or an alias of it) picks "Time"; any other value, including an
				// undefined cast number, picks "Length".
				if ( routeType == RouteType.time )
					m_router.NetAttributeName = "Time";
				else
					m_router.NetAttributeName = "Length";
				
			}
			catch ( System.Exception ex )
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
						_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" +
                        ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
			}
		}

		//Destructors
		~SMRouter()
		{
			m_router = null;
		}
		#endregion
		#region Methods
		/// <summary>
		/// True whenever CreateRouter returned an object, even if a later step in the constructor
		/// threw.
		/// </summary>
		public bool ISRouterValid
		{
			get	
			{
				bool retVal = false;
				if (m_router != null)
					retVal = true;

				return retVal;
			}	
		}

		//Find route between two points
		public IPolyline FindRoute(IPoint fromPoint, IPoint toPoint, out System.DateTime totalTime)
		{
			// The out parameter must be assigned on every path, so early null returns and the
			// catch hand back the current time; only a solved route overwrites it.
			totalTime = System.DateTime.Now;
			try
			{
				// Goes through a temporary PRJ file; the array overload below builds the reference
				// straight from the string instead.
				ISpatialReference spRef = CreateSpatialReferenceFromPRJ( m_router.ProjectionString );
				// Project the points into the network coordinates
				fromPoint.Project(spRef);
				// Project changes the caller's point objects in place, so after this call they
				// carry the router's spatial reference, and that reference is passed on for the
				// result.
				toPoint.Project(spRef);

				// Construct a stops collection
				SMStopsCollection stopsCol = new SMStopsCollectionClass();
				//Add stops
				SMStop stop = (SMStop)CreateStop(fromPoint, 0, "Start");
				if (stop == null)
					return null;
				stopsCol.Add(stop);
				// A two-point route always uses stop IDs 0 and 1, described as "Start" and "End".
				stop = (SMStop)CreateStop(toPoint, 1, "End");
				if (stop == null)
					return null;
				stopsCol.Add(stop);
				return FindRoute(ref stopsCol, out totalTime, fromPoint.SpatialReference);
			}
			catch( System.Exception ex )
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
		}

		//Find route between several points
		public IPolyline FindRoute(IPoint[] points, out System.DateTime totalTime)
		{
			// An empty array skips the loop; points[0] then throws, the catch shows a message, and
			// the method returns null.
			totalTime = System.DateTime.Now;
			try
			{
				ISpatialReferenceFactory spRefF = new SpatialReferenceEnvironmentClass();
				ISpatialReference spRef = spRefF.CreateESRISpatialReferenceFromPRJ( m_router.ProjectionString );
				// Construct a stops collection
				SMStopsCollection stopsCol = new SMStopsCollectionClass();
				//Add stops
				for ( int i = 0; i <= points.GetUpperBound(0); i++ )
				{
					IPoint pnt = points[i];
					pnt.Project( spRef );
					// Stop IDs follow array order: three points give IDs 0, 1, 2 described as
					// "Point_0", "Point_1", "Point_2".
					SMStop stop = (SMStop)CreateStop(pnt, i, "Point_" + i.ToString() );
					// One point that cannot be snapped to the network makes the whole route fail.
					if (stop == null)
						return null;
					stopsCol.Add(stop);
				}
				return FindRoute(ref stopsCol, out totalTime, points[0].SpatialReference );
			}
			catch( System.Exception ex )
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
		}

		//Get the browse name for an SDC network dataset
		//The browse name will be the full path to the dataset's .rs file
		public static string GetSDCBrowseName(ref INetworkDataset networkDS)
		{
			try
			{			
				//Dataset name (layer)
				IDataset networkDataset = (IDataset)networkDS;
				// For a workspace path "D:\net" and a dataset named "city", this gives
				// "D:\net\city.rs".
				string classBN	= networkDataset.Workspace.PathName + "\\" + networkDataset.Name + ".rs";
				
				return classBN;
			}
			catch ( System.Exception ex )
			{
				MessageBox.Show( CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
		}

		//Returns the network dataset of the first SDC network layer in the focus map
        public static INetworkDataset ReturnFirstSDCLayer(ref IApplication app)
		{
            // Progress is reported through CommandEvents on the ERROR_MESSAGE channel, even though
            // these messages are not errors.
            CommandEvents.Raise(CommandEvents.ERROR_MESSAGE, null,
                 "Starting searching for an SDC layer");
			try
			{			
				IMxDocument pMxDoc = (IMxDocument)app.Document;
				IMap pMap = pMxDoc.FocusMap;
				if (pMap.LayerCount > 0)
				{
					UID pGUID = new UIDClass();
					pGUID.Value = "{82870538-E09E-42C0-9228-CBCB244B91BA}";

					IEnumLayer pEnumLayer;
					try
					{
						// A COMException here means no layers could be listed for this UID; the
						// method then returns null without raising the "finished" event.
						pEnumLayer = pMap.get_Layers(pGUID, true);
					}
					catch ( System.Runtime.InteropServices.COMException)
					{
						return null;
					}
					pEnumLayer.Reset();					
					// Each layer from the enumerator is cast to INetworkLayer; a layer that does
					// not support that interface makes the cast throw, which the outer catch
					// reports.
					INetworkLayer pNwkLayer = (INetworkLayer)pEnumLayer.Next();
					//loop to find SDC object
					while (pNwkLayer != null)
					{
						INetworkDataset nds = pNwkLayer.NetworkDataset;
                        // Layers with no dataset, or with a dataset of another network type, are
                        // skipped, so the first SDC dataset in enumeration order wins.
                        if (nds != null && nds.NetworkType == esriNetworkDatasetType.esriNDTSDC)
                        {
                            CommandEvents.Raise(CommandEvents.ERROR_MESSAGE, null,
                             "Finished searching for an SDC layer");
                            return nds;
                        }
						pNwkLayer = (INetworkLayer)pEnumLayer.Next();							
					}
				}
                CommandEvents.Raise(CommandEvents.ERROR_MESSAGE, null,
                    "Finished searching for an SDC layer, SDC layer was not found");
				return null;
			}
			catch ( System.Exception ex )
			{
                CommandEvents.Raise(CommandEvents.ERROR_MESSAGE, null,
                   ex.ToString());
                CommandEvents.Raise(CommandEvents.ERROR_MESSAGE, null,
                   "Failed searching for an SDC layer");
				MessageBox.Show( CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}

		}
		#endregion

		#region Helper Methods
		//Helpers
		private IPolyline FindRoute(ref SMStopsCollection stopsCol, out System.DateTime totalTime, ISpatialReference spRef)
		{
			totalTime = System.DateTime.Now;
			try
			{
				// Call the solve method
				ISMDirections routerDirections = (ISMDirections)m_router.Solve(stopsCol, null);
				// TotalTime from the solved directions replaces the placeholder set above.
				totalTime = routerDirections.TotalTime;
				//Get route shape
				return GetRoutePathShape(routerDirections, spRef);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
		}

		/// <summary>
		/// Joins the shape points of all direction items, in order, into one polyline; directions
		/// with no items give an empty polyline.
		/// </summary>
		private IPolyline GetRoutePathShape(ISMDirections directions, ISpatialReference spRef )
		{
			try
			{
				//Convert Direction object to polyline to be shown
				IPolyline polyline = new PolylineClass();
				IPointCollection pointsCol = (IPointCollection)polyline;
				// The bounds are Count - 1 with <=, so a Count of zero runs no iterations.
				for ( int i = 0; i <= directions.Count - 1; i++ )
				{
					ISMDirItem directionItem = directions[i];
					ISMPointsCollection linePoints = directionItem.Shape;
					for ( int j = 0; j <= linePoints.Count - 1; j++ )
					{
						ISMRouterPoint routerPoint = linePoints[j];
						// Create a point object from X, Y   
						IPoint point = new PointClass();

						point.PutCoords( routerPoint.X, routerPoint.Y );
						// Define spatial reference
						point.SpatialReference = spRef;
 				        // Insert this point into the line
						object objMising = System.Type.Missing;
						// Passing Type.Missing for both the before and after arguments appends the
						// point at the end of the collection.
						pointsCol.AddPoint( point, ref objMising, ref objMising);
					}
				}
				// Projects the line into spRef, the reference the caller passed in.
				polyline.Project( spRef );
				return polyline;
			}
			catch (System.Exception ex)
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
		}

		//Create a stop to be utilizied for Route finding
		private ISMStop CreateStop(IPoint point, int stopID, string desc)
		{
			try
			{
				// The flag is built from the point's X/Y only, so the point must already be in the
				// router's coordinates; both FindRoute overloads project before calling this.
				SMRouterPoint newFlagPoint = new SMRouterPointClass();
				newFlagPoint.X = point.X;
				newFlagPoint.Y = point.Y;
				//Create new flag using Router's cretor
				SMFlag flagPoint;
				try
				{
					flagPoint = ((ISMFlagCreator)m_router.FlagCreator).CreateFlag(newFlagPoint);
				}
				catch ( System.Runtime.InteropServices.COMException )
				{
					// A COMException from the flag creator turns into a null stop with no message;
					// both callers treat null as "no route".
					return null;
				}

				ISMStop stop = new SMStopClass();
				stop.StopID = stopID;
				// Stops are given zero duration, so no waiting time is added at any stop.
				stop.Duration = 0;
				stop.Flag = flagPoint;
				stop.Description = desc;
				
				return stop;
			}
			catch ( System.Exception ex )
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
		}

		//Create a spatial reference from a PRJ string (the one of the router)
		private ISpatialReference CreateSpatialReferenceFromPRJ(string prj)
		{
			System.IO.StreamWriter strw = null;
			ISpatialReferenceFactory spRefF;
			string fileN = "";
			bool strWClosed = false;
			try
			{
				// Create temp pointer file name
				fileN = System.IO.Path.GetTempFileName();
				strw = new System.IO.StreamWriter( fileN, true );
				strw.WriteLine( prj );
				// The writer is closed before the factory reads the file, so the whole text is
				// flushed to disk first.
				strw.Close();
				strWClosed = true;
				spRefF = new SpatialReferenceEnvironmentClass();
				return spRefF.CreateESRISpatialReferenceFromPRJFile( fileN );
			}
			catch (System.Exception ex)
			{
				MessageBox.Show( _resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") );
				return null;
			}
			finally
			{
				// The temp file is deleted on every path; strWClosed keeps the writer from being
				// closed twice after a successful write.
				if ( ( fileN != "" ) && ( System.IO.File.Exists(fileN ) ) )
				{
					if ( ! strWClosed )
						strw.Close();
					strw = null;
					System.IO.File.Delete( fileN );
				}
				spRefF = null;
			}
		}

		#endregion

		#region Attributes
	
		private ISMRouter m_router;
		/// <summary>
		/// Provides the message box texts for instance methods; the static methods use
		/// CAResourceManager.Instance directly.
		/// </summary>
		private CAResourceManager _resourceManager = CAResourceManager.Instance;
		#endregion
	}
}
