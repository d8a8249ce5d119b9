using System.Runtime.InteropServices;


namespace ZALLETIA.CrimeAnalyst.Core
{
	[ComVisible(false)]
	public struct FieldMapping
	{
		/// <summary>
		/// Field mapping
		/// </summary>
		/// <param name="toField">field to map to</param>
		/// <param name="firstFC">from first FC?</param>
		/// <param name="fromField">field to map from</param>
		public FieldMapping(string toField, bool firstFC, string fromField)
		{
			this.toField = toField;
			this.firstFC = firstFC;
			this.fromField = fromField;
		}
		/// <summary>
		/// toField is the target field; firstFC marks whether fromField is read from the first
		/// feature class.
		/// </summary>
		public string toField;
		public bool firstFC;
		public string fromField;
	}
}
