using System;
using System.Globalization;

namespace ZALLETIA.Products.Platform
{
	/// <summary>
	/// This class is a templated wrapping class for returning a logging string and a value from sevice or database calls. Its main purpose is a convienient container for logging how integrating service calls are progressing.
	/// </summary>
	/// <typeparam name="T">The return value type.</typeparam>
	public class DescriptiveResult<T>
	{
		#region private member variables
		/// <summary>
		/// The value exposed by the <see cref="Desciption"/> property.
		/// </summary>
		string m_Desciption;

		/// <summary>
		/// The value exposed by the <see cref="Value"/> property.
		/// </summary>
		T m_Value;
		#endregion

		#region constructors

		/// <summary>
		/// Initialise a <see cref="DescriptiveResult{T}"/> object.
		/// </summary>
		/// <param name="value">The value of type T.</param>
		/// <param name="description">A description of the result sufficient to determine why the value is expected or unexpected.</param>
		public DescriptiveResult(T value, string description)
		{
			this.Value = value;
			this.Desciption = description;
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets the textual description for the result.
		/// </summary>
		public string Desciption
		{
			get
			{
				return this.m_Desciption;
			}

			private set
			{
				this.m_Desciption = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the result has an assigned instance of the <see cref="DescriptiveResult{T}.Value"/> Property.
		/// </summary>
		public bool HasValue
		{
			get
			{
				bool result = false;
				// For a non-nullable value type T this is always true, even when Value is a
				// default such as 0.
				if (this.Value != null)
				{
					result = true;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the value of this result.
		/// </summary>
		public T Value
		{
			get
			{
				return this.m_Value;
			}

			private set
			{
				this.m_Value = value;
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Returns the <see cref="Desciption"/> or failing that <see><cref>Value.ToString()</cref></see>
		/// </summary>
		/// <returns>The description or a message containing the value.</returns>
		public override string ToString()
		{
			string result;
			// A null or empty description falls back to the resource text followed by the value.
			if (!String.IsNullOrEmpty(this.Desciption))
			{
				result = this.Desciption;
			}
			else
			{
				result = String.Format(CultureInfo.CurrentCulture, "{0} {1}", Properties.Resources.DescriptiveResult_ResultMessage, this.Value);
			}

			return result;
		}

		/// <summary>
		/// Overrides the default <see><cref>Equals(object)</cref></see> and evaulates the result of <see><cref>DescriptiveResult{T}.Value.Equals(object)</cref></see> rather than simply evaluating the reference of this DescriptiveResult.
		/// </summary>
		/// <param name="obj">A valid Object derived from System.Object</param>
		/// <returns>True if the value equals <paramref name="obj"/>.</returns>
		public override bool Equals(object obj)
		{
			bool result = false;
			if (this.HasValue)
			{
				// obj is compared with the wrapped value itself, so another DescriptiveResult is
				// compared as a whole against Value, not by its own Value.
				result = this.Value.Equals(obj);
			}
			else
			{
				// Without a value this is reference equality with obj.
				result = base.Equals(obj);
			}

			return result;
		}
		#endregion
	}
}
