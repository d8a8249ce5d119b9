using System;
using System.Globalization;

namespace ZALLETIA.Products.Platform
{
	/// <summary>
	/// This class contains helper methods for creating console progress bar similar to Microsofts browser download indicator bar.
	/// </summary>
	public static class ConsoleProgressBar
	{
		#region private member variables
		/// <summary>
		/// holds the value indicating the last writing position for the progress bar.
		/// </summary>
		private static int m_TrackPosition;
		/// <summary>
		/// Holds the value that indicates whether the console is currently being used to display a progress bar.
		/// </summary>
		private static bool m_IsProgressing;
		#endregion // private member variables

		#region public static methods

		/// <summary>
		/// Write out a percentage increment progress bar.
		/// </summary>
		/// <param name="message">The prefix that will be displayed along with the progress bar.</param>
		/// <param name="percent">The percentage value that will be used to scale the progress bar.</param>
		public static void WriteProgress(string message, int percent)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			if (message.Length > 40)
			{
				// Longer messages are cut to 36 characters plus "... ", which exactly fills the
				// 40-column label.
				message = message.Substring(0, 36) + "... ";
			}

			// Holder for message pad format
			message = String.Format(CultureInfo.CurrentCulture, "\r{0,-40}", message);
			// The leading carriage return goes back to the start of the line, so each call redraws
			// over the previous one. Padding to 40 keeps the bar in a fixed column.
			Console.Write(message);
			Console.ForegroundColor = ConsoleColor.White;

			// Holder for progress bar
			string progress = "         {0,2}%          ";
			// Only the first 20 characters are drawn. For 0 to 99 the number sits at columns 9 to
			// 11, and 100 widens it by one.
			progress = String.Format(CultureInfo.CurrentCulture, progress, percent);
			
			Console.BackgroundColor = ConsoleColor.Green;
			Console.ForegroundColor = ConsoleColor.Black;
			for (int i = 0; i < 20; i++)
			{
				// Each cell stands for 5 percent and stays bright while percent exceeds i*5+4.
				// Once a cell turns dark, the rest stay dark. At 50, cells 0 to 9 are bright; at 4
				// or less none are; at 100 all are.
				if ((i * 5) + 4 >= percent)
				{
					Console.BackgroundColor = ConsoleColor.DarkGreen;
					Console.ForegroundColor = ConsoleColor.Gray;
				}
				Console.Write(progress[i]);
			}
			Console.ResetColor();
			IsProgressing = true;
		}

		/// <summary>
		/// Write out a scrolling progress bar.
		/// </summary>
		/// <param name="message">The prefix that will be displayed along with the progress bar.</param>
		public static void WriteTrack(string message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			if (message.Length > 40)
			{
				message = message.Substring(0, 36) + "... ";
			}

			// Holder for message pad format
			message = String.Format(CultureInfo.CurrentCulture, "\r{0,-40}", message);
			Console.Write(message);

			// Holder for progress bar
			string progress = "                     ";

			// Print the track bar.
			Console.BackgroundColor = ConsoleColor.DarkGreen;
			for (int i = 0; i < 20; i++)
			{
				if (i >= m_TrackPosition && i < (m_TrackPosition + 4))
				{
					Console.BackgroundColor = ConsoleColor.Green;
				}
				else
				{
					Console.BackgroundColor = ConsoleColor.DarkGreen;
				}

				Console.Write(progress[i]);
			}
			Console.ResetColor();
			IsProgressing = true;

			// increment the track index.
			m_TrackPosition++;
			// The position runs 0 to 21. From 17 the four-cell segment slides off the end, at 20
			// and 21 nothing is lit, and then it restarts at 0. ClearProgress does not reset it.
			if (m_TrackPosition > 21)
			{
				m_TrackPosition = 0;
			}
		}
		#endregion // public static methods

		#region public static properties

		/// <summary>
		/// Gets a value indicating whether the console is currently being used to display a progress bar.
		/// </summary>
		/// <seealso cref="WriteProgress"/>
		/// <seealso cref="WriteTrack"/>
		/// <seealso cref="ClearProgress"/>
		public static bool IsProgressing
		{
			get
			{
				return m_IsProgressing;
			}

			private set
			{
				m_IsProgressing = value;
			}
		}
		#endregion // public static properties

		#region public static methods

		/// <summary>
		/// Clears the console line after a progress bar method. Also clears the <see cref="IsProgressing"/> flag.
		/// </summary>
		/// <param name="message">The message that will be written over and replace the progress bar.</param>
		public static void ClearProgress(string message)
		{
			
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			if (message.Length > 60)
			{
				message = message.Substring(0, 56) + "... ";
			}
			// Sixty columns cover the 40-column label plus the 20-cell bar, so the whole bar is
			// overwritten.
			message = String.Format(CultureInfo.CurrentCulture, "\r{0,-60}", message);

			Console.Write(message);
			IsProgressing = false;
		}

		#endregion // public static methods
	}
}
