using System;
using System.Runtime.Serialization;

namespace ZALLETIA.CrimeAnalyst.Core
{
	///<summary>A custom exception class for Crime Analyst Core Library.</summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	[Serializable]
	public class CACoreException : Exception
	{
		///<summary><see cref="CACoreException(string, System.Exception)">See more</see></summary>
		public CACoreException(){}

		///<summary><see cref="CACoreException(string, System.Exception)">See more</see></summary>
		/// <param name = "message">Detailed validation error message</param>
		public CACoreException(String message):base(message){}

		///<summary>Raises an exception with a custom message and the inner 
		///		exception.</summary>
		/// <param name = "message">Detailed validation error message</param>
		/// <param name = "inner">The original System.Exception</param>
		public CACoreException(String message, Exception inner):base(message, inner){}

		///<summary>Creates the exception from serialized data.</summary>
		protected CACoreException(SerializationInfo info, StreamingContext context):base(info, context){}
	}
}
