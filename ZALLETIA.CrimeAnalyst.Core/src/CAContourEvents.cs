using System;
using ESRI.ArcGIS.Geometry;

namespace ZALLETIA.CrimeAnalyst.Core
{
	///<summary>Provides Events to be used between the CAContourTools and
	///			the Hotspot Analysis Page to inform the page when a user
	///			has activated a Contour Selection Tool and has selected
	///			a Contour</summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CAContourEvents
	{
		///<summary>Event that is triggered when a Contour is selected</summary>
		public static event ContSelEventHandler ContourSelected;

		///<summary>Event that is triggered when a Contour Selection Tool is Deactivated</summary>
		public static event ToolDeactivateEventHandler ToolDeactivated;
 
		///<summary>Used to Raise the Contour Selected Event</summary>
		/// <param name = "mapPoint">Map Point of the Contour Selection</param>
		public virtual void OnContourSelected(IPoint mapPoint)
		{
			// The handlers are static, so raising from any instance reaches every subscriber; the
			// null check skips raising when nobody has subscribed.
			if(ContourSelected != null)
				ContourSelected(mapPoint);
		}

		///<summary>Used to Raise the Tool Deactivated Event</summary>
		public virtual void OnToolDeactivated()
		{
			// Same null check as above; with no subscriber, deactivation passes silently.
			if(ToolDeactivated != null)	
				ToolDeactivated();
		}

		///<summary>Delegate for the ContourSelected Event</summary>
		public delegate void ContSelEventHandler(IPoint mapPoint);

		///<summary>Delegate for the ToolDeactiavted Event</summary>
		public delegate void ToolDeactivateEventHandler();
	}
}
