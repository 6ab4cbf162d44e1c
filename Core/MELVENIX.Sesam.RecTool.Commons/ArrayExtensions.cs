/*
 * Reuses caller-owned buffers when they already have the requested shape and allocates new ones
 * only when a buffer is null or the wrong size, so repeated calls avoid reallocation. The jagged
 * overloads check the outer length first. On a mismatch they rebuild the whole structure, and
 * otherwise they fix each row through the lower-rank overload.
 */
using System;

namespace MELVENIX.Sesam.RecTool.Commons
{
	/// <summary>
	/// Array extension methods
	/// </summary>
	public static class ArrayExtensions
	{
		public static void EnsureArrayExact<T>(ref T[] array, int size)
		{
			if (array == null || array.Length != size)
				array = new T[size];
		}

		/// <summary>
		/// Longer arrays are kept, so callers may see a Length greater than size and stale values
		/// from earlier use.
		/// </summary>
		public static void EnsureArrayAtLeast<T>(ref T[] array, int size)
		{
			if (array == null || array.Length < size)
				array = new T[size];
		}

		public static void EnsureArray<T>(ref T[][][] array, int size1, int size2, int size3)
		{
			if (array == null || array.Length != size1)
				array = CreateArray<T>(size1, size2, size3);
			else
				for (int i1 = 0; i1 < size1; i1++)
					EnsureArray<T>(ref array[i1], size2, size3);
		}

		public static void EnsureArray<T>(ref T[][] array, int size1, int size2)
		{
			if (array == null || array.Length != size1)
				array = CreateArray<T>(size1, size2);
			else
				for (int i1 = 0; i1 < size1; i1++)
					EnsureArrayExact(ref array[i1], size2);
		}

		/// <summary>
		/// A reused array is reset to default(T), and a newly allocated array already holds
		/// defaults.
		/// </summary>
		public static void EnsureZeroFilledArray<T>(ref T[] array, int size)
		{
			if (array == null)
				array = new T[size];
			else if (array.Length != size)
				array = new T[size];
			else
				Array.Clear(array);
		}

		public static void EnsureZeroFilledArray<T>(ref T[][] array, int size1, int size2)
		{
			if (array == null || array.Length != size1)
				array = CreateArray<T>(size1, size2);
			else
				for (int i1 = 0; i1 < size1; i1++)
					EnsureZeroFilledArray(ref array[i1], size2);
		}

		public static void EnsureZeroFilledArray<T>(ref T[][][] array, int size1, int size2, int size3)
		{
			if (array == null || array.Length != size1)
				array = CreateArray<T>(size1, size2, size3);
			else
				for (int i1 = 0; i1 < size1; i1++)
					EnsureZeroFilledArray(ref array[i1], size2, size3);
		}

		public static T[][] CreateArray<T>(int size1, int size2)
		{ 
			// ConvertAll over a throwaway array yields size1 distinct rows, so (2, 3) gives two
			// separate length-3 arrays rather than one shared row.
			return Array.ConvertAll(new T[size1], _ => new T[size2]); 
		}
		
		public static T[][][] CreateArray<T>(int size1, int size2, int size3)
		{ 
			return Array.ConvertAll(new T[size1], _ => CreateArray<T>(size2, size3)); 
		}		
	}
}
