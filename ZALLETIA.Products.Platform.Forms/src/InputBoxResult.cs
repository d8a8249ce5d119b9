using System;
using System.Windows.Forms;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// The result from displaying an input box - results in a string for the input 
	/// and a boolean indication on whether it was confirmed (pressing OK)
	/// or cancelled (pressing cancel)
	/// </summary>
	public class InputBoxResult
	{
		/// <summary>
		/// Indicates if the input was confirmed (true) or cancelled (false)
		/// </summary>
		public bool OK;

		/// <summary>
		/// String entered in the input box
		/// </summary>
		public string Text;
	}

/// <summary>
/// This carries the text being checked. A handler can set Message and Cancel to report the result.
/// </summary>
public class InputBoxValidatingArgs:EventArgs
{
	public string Text;
	public string Message;
	public bool Cancel;
}
}
