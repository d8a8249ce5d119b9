using System;
using System.Windows.Forms;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Configuration
{
	#region Public Structs

	/// <summary>
	/// Contains a classification for a crime count, this is comprised of a name and a list of classification elements.
	/// </summary>
	[Serializable]
	public struct Classification
	{
		/// <summary>
		/// The name of the classification.
		/// </summary>
		public string name;

		/// <summary>
		/// The version of the cCounts.NET runtime used for this classification
		/// </summary>
		public string version;

		/// <summary>
		/// The list of elements in the classification.
		/// </summary>
		public ClassificationElement[] elements;
	}

	#endregion
}
