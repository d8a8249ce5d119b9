namespace ZALLETIA.CrimeAnalyst.Configuration
{
	using System;
	using System.Collections;
	
	using ZALLETIA.CrimeAnalyst.Core;

	#region Public Structs

	/// <summary>
	/// Contains a classification element.
	/// </summary>
	[Serializable]
	public struct ClassificationElement
	{
		#region Public Member Variables

		/// <summary>
		/// The alias.
		/// </summary>
		public string alias;
		/// <summary>
		/// The list of possible values for this element.
		/// </summary>
		public ArrayList possibleValues;
		/// <summary>
		/// A list of children for this element.
		/// </summary>
		public ClassificationElement[] children;

		#endregion

		/// <summary>
		/// Gets the element values.
		/// </summary>
		/// <param name="ele">The element.</param>
		/// <param name="searchValues">The search values.</param>
		public static void GetElementValues(ClassificationElement ele, ref ArrayList searchValues)
		{
			// Leaf elements have a null children array, which ends the recursion. Only the
			// children's possible values are collected, never the values of the element passed in.
			if (ele.children != null)
			{
				foreach (ClassificationElement child in ele.children)
				{
					// Values are appended in depth-first order and duplicates are kept. A child
					// whose possibleValues is null adds no values of its own.
					if (child.possibleValues != null)
					{
						searchValues.AddRange(child.possibleValues);
					}
					GetElementValues(child, ref searchValues);
				}
			}
		}

        /// <summary>
        /// Finds the element by alias.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="alias">The alias.</param>
        /// <returns></returns>
        public static ClassificationElement FindElementByAlias(ClassificationElement[] elements, string alias)
        {
            // The first element whose alias matches wins. Only the top level of the array is
            // searched, not the children.
            foreach (ClassificationElement ele in elements)
            {
                if (ele.alias == alias)
                {
                    return ele;
                }
            }

            // When no alias matches, a default struct comes back with null alias, possibleValues
            // and children, so callers must test the fields rather than the return value.
            return new ClassificationElement();
        }
	}

	#endregion
}
