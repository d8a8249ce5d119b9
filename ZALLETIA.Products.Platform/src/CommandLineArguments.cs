using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZALLETIA.Products.Platform
{
	/// <summary>
	/// This class parses command line arguments into a dictionary of switches and values.
	/// </summary>
	public class CommandLineArguments
	{
		private Dictionary<string, string> m_ArgumentDictionary;

		/// <summary>
		/// This constructor takes an array of string and converts it into a <see cref="Dictionary{TKey,TValue}"/>. Two adjacent strings or a single string,  will result in a pair. Example: switch=True
		/// </summary>
		/// <param name="args">The argument array.</param>
		public CommandLineArguments(string[] args)
		{
			m_ArgumentDictionary = new Dictionary<string, string>();
			Regex spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);

			// Regex to remove enclosing quotes for parameter paths with spaces.
			Regex quoteRemover = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

			string parameter = null;
			string[] parts;

			foreach (string Txt in args)
			{
				parts = spliter.Split(Txt, 3);
				if (parts.Length == 1) // Handles the parts between the delimiters
				{
					if (parameter != null)
					{
						if (!m_ArgumentDictionary.ContainsKey(parameter))
						{
							parts[0] = quoteRemover.Replace(parts[0], "$1");
							m_ArgumentDictionary.Add(parameter, parts[0]);
						}
						parameter = null;
						continue;
					}
				}
				else if (parts.Length == 2)// Handle an initial case
				{
					if (parameter != null)
					{
						if (!m_ArgumentDictionary.ContainsKey(parameter))
						{
							m_ArgumentDictionary.Add(parameter, null);
						}
					}
					parameter = parts[1];
					continue;
				}
				else if (parts.Length == 3)
				{
					if (parameter != null)
					{
						if (!m_ArgumentDictionary.ContainsKey(parameter))
						{
							m_ArgumentDictionary.Add(parameter, null);
						}
					}
					parameter = parts[1];
					if (!m_ArgumentDictionary.ContainsKey(parameter))
					{
						parts[2] = quoteRemover.Replace(parts[2], "$1");
						m_ArgumentDictionary.Add(parameter, parts[2]);
					}
					parameter = null;
				}
			}

			if (parameter != null)
			{
				if (!m_ArgumentDictionary.ContainsKey(parameter))
				{
					m_ArgumentDictionary.Add(parameter, null);
				}
			}
		}

		/// <summary>
		/// The count of the underlying dictionary.
		/// </summary>
		public int Count
		{
			get
			{
				return m_ArgumentDictionary.Count;
			}
		}

		/// <summary>
		/// Searches the underlying dictionary 
		/// </summary>
		/// <param name="key">The argument key.</param>
		/// <returns>The matching <see cref="Argument"/>, or null if the key is not present.</returns>
		public Argument this[string key]
		{
			get
			{
				Argument result = null;
				string value = null;

				if (m_ArgumentDictionary.TryGetValue(key, out value))
				{
					if (value == null) // No value for key
					{
						result = new Argument(key);
					}
					else
					{
						result = new Argument(key, value);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Determines whether the specified key is present.
		/// </summary>
		/// <param name="key">The argument key.</param>
		/// <returns>True if the key is present.</returns>
		public bool ContainsKey(string key)
		{
			bool result = m_ArgumentDictionary.ContainsKey(key);
			return result;
		}

		/// <summary>
		/// Gets the underlying value for the specified key.
		/// </summary>
		/// <param name="key">The key used to look up the underlying dictionary.</param>
		/// <returns>The value for the argument specfied by the key</returns>
		/// <exception cref="KeyNotFoundException">Thrown when the key is not present.</exception>
		public string GetValue(string key)
		{
			string result = null;
			if (!m_ArgumentDictionary.TryGetValue(key, out result))
			{
				throw new KeyNotFoundException("Arguement Key is not found.");
			}
			return result;
		}

		/// <summary>
		/// Retrieves the underlying dictionary and yields the value as an <see cref="Argument"/> object.
		/// </summary>
		/// <returns>An enumerator over the arguments.</returns>
		public IEnumerator<Argument> GetEnumerator()
		{
			foreach (string key in this.m_ArgumentDictionary.Keys)
			{
				Argument result = this[key];
				if (null != result)
				{
					yield return result;
				}
			}
		}
	}
}
