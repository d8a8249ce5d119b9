using System;
using ESRI.ArcGIS.Geometry;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// This class provides access to QM projection engine functions which Arc does not.
    /// !!!IMPORTANT - Only works calculating distances on geographic/unprojected coord systems - XY MUST BE IN DD!!!
    /// When stepping along a geodesic the end result can vary depending on the method used;
    /// The projection engine shows more accurate results than those found using the Vincenty formula
    /// This method of calculating distance also allows geographic coord systems to be used without heuristics
    /// </summary>
    [ComVisible(false)]
    public class CAProjectionEngWrapper {
        // Constants
        private const double c_DDtoRAD  = 0.017453292519943278;
        /// <summary>
        /// Both spheroid values come from the current spatial reference and are refreshed whenever
        /// SpatRef changes.
        /// </summary>
        private double m_a;                    /* Semi-major axis of ellipsoid (meters) */
        private double m_e2;                   /* square of first eccentricity */
        private ISpatialReference m_spatRef;   /* current geographic or projected coordinate system */

        /**** Projection engine calls ****/
        [DllImport("pe.dll", EntryPoint="pe_geodesic_distance")]
        static extern System.Int64 pe_geodesic_distance( double a, double e2, double lam1, double phi1, 
            double lam2, double phi2, ref double distance, ref double azi12, ref double azi21);

        /// <summary>
        /// Both native calls take angles in radians and distances in the spheroid's units; the
        /// wrappers convert degrees in and out.
        /// </summary>
        [DllImport("pe.dll", EntryPoint="pe_geodesic_coordinate")]
        static extern System.Int64 pe_geodesic_coordinate( double a, double e2, double lam1, double phi1, 
            double distance, double azi12, ref double lam2, ref double phi2);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="spatRef">The geographic coordinate system to use</param>
        public CAProjectionEngWrapper(ISpatialReference spatRef) 
        {
            m_spatRef = spatRef;
            SetSpheroid();
        }

        #region Properties 
        /// <summary>
        /// Gets/Sets the spatial reference
        /// </summary>
        public ISpatialReference SpatRef
        {
            get
            {
                return m_spatRef;
            }
            set
            {
                m_spatRef = value;
                SetSpheroid();
            }
        }

        #endregion

        #region GeodesicDistance methods
        /// <summary>
        /// Returns the distance between 2 geographic points
        /// </summary>
        /// <param name="long1">Long of first point</param>
        /// <param name="lat1">Lat of first point</param>
        /// <param name="long2">Long of second point</param>
        /// <param name="lat2">Lat of second point</param>
        /// <param name="distance">Distance between the points (out)</param>
        /// <param name="azi12">Angle in degrees from first to second point (out)</param>
        /// <param name="azi21">Angle in degrees from second to first point (out)</param>
        public void GeodesicDistance(double long1, double lat1, double long2, double lat2, 
            out double distance, out double azi12, out double azi21)
        {
            double lam1, phi1, lam2, phi2;
            // -1 marks a failed call; the azimuths are still divided after a failure, so they come
            // back as about -57.3, not -1.
            distance = -1;
            azi12 = -1;
            azi21 = -1;
            // Coordinates must be decimal degrees, e.g. 1 degree times c_DDtoRAD gives about
            // 0.01745 radians.
            lam1 = long1 * CAProjectionEngWrapper.c_DDtoRAD;
            phi1 = lat1 * CAProjectionEngWrapper.c_DDtoRAD;
            lam2 = long2 * CAProjectionEngWrapper.c_DDtoRAD;
            phi2 = lat2 * CAProjectionEngWrapper.c_DDtoRAD;
            try
            {
                pe_geodesic_distance(m_a, m_e2, lam1, phi1, lam2, phi2, ref distance, ref azi12, ref azi21);
            }
            catch(Exception ex)
            {
                // A native failure only shows a message box; the out values keep their defaults
                // and no exception reaches the caller.
                MessageBox.Show("Exception: " + ex.Message);
            }
            // Converts azimuths back from radians to degrees, e.g. 1.5708 rad becomes about 90
            // degrees.
            azi12 = azi12 / CAProjectionEngWrapper.c_DDtoRAD;
            azi21 = azi21 / CAProjectionEngWrapper.c_DDtoRAD;
        }
        /// <summary>
        ///     Returns the distance between 2 geographic points
        /// </summary>
        /// <param name="point1">Point object containing long1/lat1</param>
        /// <param name="point2">Point object containing long2/lat2</param>
        /// <param name="distance">out double</param>
        /// <param name="azi12">out double</param>
        /// <param name="azi21">out double</param>
        /// <returns>void - out double parameters set with the distance parameters</returns>
        public void GeodesicDistance(IPoint point1, IPoint point2,
            out double distance, out double azi12, out double azi21)
        {
            double lam1, phi1, lam2, phi2;
            distance = -1;
            azi12 = -1;
            azi21 = -1;
            // X is read as longitude and Y as latitude, both in decimal degrees.
            lam1 = point1.X * CAProjectionEngWrapper.c_DDtoRAD;
            phi1 = point1.Y * CAProjectionEngWrapper.c_DDtoRAD;
            lam2 = point2.X * CAProjectionEngWrapper.c_DDtoRAD;
            phi2 = point2.Y * CAProjectionEngWrapper.c_DDtoRAD;
            try
            {
                pe_geodesic_distance(m_a, m_e2, lam1, phi1, lam2, phi2, ref distance, ref azi12, ref azi21);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
            azi12 = azi12 / CAProjectionEngWrapper.c_DDtoRAD;
            azi21 = azi21 / CAProjectionEngWrapper.c_DDtoRAD;
        }
        #endregion


        #region GeodesicCoordinate methods
        /// <summary>
        ///		Given a starting point and a distance and angle, this method returns the point at the distance and angle from the original point
        /// </summary>
        /// <param name="long1">Long of first point</param>
        /// <param name="lat1">Latitude of first point</param>
        /// <param name="distance">Distance between first and second point</param>
        /// <param name="azi12">Angle in degrees between first and second point</param>
        /// <param name="long2">Long of second point (out)</param>
        /// <param name="lat2">Lat of second point (out)</param>
        /// <returns>void - long2/lat2 set as out parameters</returns>
        public void GeodesicCoordinate(double long1, double lat1, double distance, double azi12, out double long2, out double lat2)
        {
            double lam1, phi1;
            double lam2 = 0, phi2 = 0;
       
            lam1 = long1 * CAProjectionEngWrapper.c_DDtoRAD;
            phi1 = lat1 * CAProjectionEngWrapper.c_DDtoRAD;
            // The azimuth is given in degrees clockwise as the caller sees it and converted to
            // radians for the native call.
            azi12 *= CAProjectionEngWrapper.c_DDtoRAD;
            try
            {
                pe_geodesic_coordinate(m_a, m_e2, lam1, phi1, distance, azi12, ref lam2, ref phi2);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
            // If the native call fails, lam2 and phi2 stay 0, so the result is the point at 0,0.
            long2 = lam2 / CAProjectionEngWrapper.c_DDtoRAD;
            lat2 = phi2 / CAProjectionEngWrapper.c_DDtoRAD;
        }

        /// <summary>
        ///		Given a starting point and a distance and angle, this method returns the point at the distance and angle
        /// </summary>
        /// <param name="point1">First Point</param>
        /// <param name="distance">Distance between first and second point</param>
        /// <param name="azi12">Angle in degrees between first and second point</param>
        /// <param name="point2">Second point (out)</param>
        /// <returns>void - point2 set as out parameter</returns>
        public void GeodesicCoordinate(IPoint point1, double distance, double azi12, out IPoint point2)
        {
            double lam1, phi1;
            double lam2 = 0, phi2 = 0;

            lam1 = point1.X * CAProjectionEngWrapper.c_DDtoRAD;
            phi1 = point1.Y * CAProjectionEngWrapper.c_DDtoRAD;
            azi12 *= CAProjectionEngWrapper.c_DDtoRAD;
            try
            {
                pe_geodesic_coordinate(m_a, m_e2, lam1, phi1, distance, azi12, ref lam2, ref phi2);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
            // The new point has no spatial reference assigned; callers must set one if they need
            // it.
            point2 = new PointClass();
            point2.X = lam2 / CAProjectionEngWrapper.c_DDtoRAD;
            point2.Y = phi2 / CAProjectionEngWrapper.c_DDtoRAD;
        }
        #endregion
        /// <summary>
        /// Sets the spheroid constants using the current spatial reference
        /// </summary>
        private void SetSpheroid()
        {
            IGeographicCoordinateSystem geoSys;
            IDatum datum;
            ISpheroid spheroid;

            try
            {
                // The cast throws for a projected system, so only a geographic coordinate system
                // can be used; the finally block does not catch it.
                geoSys = (IGeographicCoordinateSystem) m_spatRef;
                datum = geoSys.Datum;
                spheroid = datum.Spheroid;
                m_a = spheroid.SemiMajorAxis;                                          /* "a" in the metering */
                double f = spheroid.Flattening;
                // e² = f(2 − f); for flattening 1/298.257 this gives about 0.00669.
                m_e2 = f * (2.0 - f);                        /* m_e2 is the square of the eccentricity */
            }
            finally 
            { 
                datum = null; 
                spheroid = null; 
                geoSys = null; 
            }
        }
    }
}
