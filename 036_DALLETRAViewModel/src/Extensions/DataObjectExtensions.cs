/*
 * Tries to read data of type T from a data object, returning false and default(T) when that format
 * is not present.
 */
using System.Windows;

namespace DALLETRA.ViewModel.Extensions
{
	internal static class DataObjectExtensions
	{
		public static bool GetData<T>(this IDataObject d, out T data)
		{
			if (d.GetDataPresent(typeof(T)))
			{
				data = (T)d.GetData(typeof(T));
				return true;
			}

			data = default(T);
			return false;
		}
	} // class DataObjectExtensions
}
