namespace ZALLETIA.CrimeAnalyst.Geoprocessing.CrimeCounts
{
	/// <summary>
	/// Columns of the classes value table of the classified crime counts tool. The table has one
	/// string column, so the class alias is column 0.
	/// </summary>
	public enum CAOutputCCCoded
	{
		alias = 0
	}
}
