/*
 * Gives the tools library its own exception type, built from a message, an optional inner
 * exception, or serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ZALLETIA.CrimeAnalyst.Tools
{
  #region CATools Exception
  [Serializable]
  public class CAToolsException : Exception
  {
    public CAToolsException() { }

    public CAToolsException(string message) : base(message) { }

    public CAToolsException(string message, Exception inner) : base(message, inner) { }

    /// <summary>
    /// The runtime calls this constructor to rebuild the exception from serialized data.
    /// </summary>
    protected CAToolsException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
  #endregion
}
