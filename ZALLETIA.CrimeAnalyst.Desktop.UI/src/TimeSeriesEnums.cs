using System.Collections.Generic;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// Gives an interval enumeration for the time series graph
    /// </summary>
    public enum TSDateInterval
    {
        /// <summary>
        /// Daily intervals
        /// </summary>
        Daily,
        /// <summary>
        /// Weekly intervals
        /// </summary>
        Weekly,
        /// <summary>
        /// Monthly intervals
        /// </summary>
        Monthly
    }

    /// <summary>
    /// List of and/or operators for Search operations
    /// </summary>
    public enum searchOperator
    {
        /// <summary>
        /// Or and Nand take 1 and 2 by position after And is set to 0, so reordering or inserting
        /// members changes the numbers any stored or compared value relies on.
        /// </summary>
        searchOperatorAnd =0,
        searchOperatorOr,
        searchOperatorNand
    }

}
