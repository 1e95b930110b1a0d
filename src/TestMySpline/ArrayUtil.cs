/*
 * Joins array items with ", ", each formatted by an optional suffix; ":F2" on {1.5, 2.0} gives
 * "1.50, 2.00".
 */
using System.Text;

namespace TestMySpline
{
	public static class ArrayUtil
	{
		public static string ToString<T>(T[] array, string format = "")
		{
			StringBuilder builder = new StringBuilder();
			// The suffix goes inside the braces, so ":F2" builds "{0:F2}".
			string itemFormat = "{0" + format + "}";
			
			for (int i = 0; i < array.Length; i++)
			{
				if (i < array.Length - 1)
				{
					builder.AppendFormat(itemFormat + ", ", array[i]);
				}
				else
				{
					builder.AppendFormat(itemFormat, array[i]);
				}
			}
			
			return builder.ToString();
		}
	}
}
