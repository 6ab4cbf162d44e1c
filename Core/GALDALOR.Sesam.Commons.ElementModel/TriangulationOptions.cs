using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GALDALOR.Sesam.Commons.ElementModel {
  /// <summary>
  /// Exposes the options to consider when performing triangulation.
  /// </summary>
  public class TriangulationOptions {
    private bool m_TriangulatePlates = true;
    private bool m_TriangulateSolids = true;
    /// <summary>
    /// Default is true. Nothing in these files reads this option.
    /// </summary>
    private bool m_TagTriangles = true;
    /// <summary>
    /// Null means no element is excluded.
    /// </summary>
    private IEnumerable<int>? m_ExcludedElementNumbers;

    /// <summary>
    /// Options to consider when creating triangulations.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TriangulationOptions() {
    }

    /// <summary>
    /// Indicates whether to include plates in the triangulation.
    /// </summary>
    public bool TriangulatePlates { [MethodImpl(MethodImplOptions.NoInlining)] get => m_TriangulatePlates; [MethodImpl(MethodImplOptions.NoInlining)] set => m_TriangulatePlates = value; }

    /// <summary>
    /// Indicates whether to include solids in the triangulation.
    /// </summary>
    public bool TriangulateSolids { [MethodImpl(MethodImplOptions.NoInlining)] get => m_TriangulateSolids; [MethodImpl(MethodImplOptions.NoInlining)] set => m_TriangulateSolids = value; }

    /// <summary>
    /// Indicates whether the triangles should be tagged with additional information.
    /// </summary>
    public bool TagTriangles { [MethodImpl(MethodImplOptions.NoInlining)] get => m_TagTriangles; [MethodImpl(MethodImplOptions.NoInlining)] set => m_TagTriangles = value; }

    /// <summary>
    /// Collection of element numbers to exclude in the triangulation.
    /// </summary>
    public IEnumerable<int>? ExcludedElementNumbers { [MethodImpl(MethodImplOptions.NoInlining)] get => m_ExcludedElementNumbers; [MethodImpl(MethodImplOptions.NoInlining)] set => m_ExcludedElementNumbers = value; }
  }

  internal static class ListExtensions {
    /// <summary>
    /// Returns the zero-based index of the first element in source that matches the supplied predicate.
    /// Returns -1 if no element matches the predicate.
    /// </summary>
    /// <typeparam name="T">The list's element type.</typeparam>
    /// <param name="source">The list to search through.</param>
    /// <param name="predicate">The filter function to test each list element for a condition. </param>
    /// <returns>The zero-based index of the first occurrence of an element that matches the conditions defined by predicate,
    /// if found; otherwise, –1.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int IndexOf<T>(this IList<T> source, Func<T, bool> predicate) {
      // The first match wins, so later equal elements are never returned.
      for (int i = 0; i < source.Count; i++) {
        if (predicate(source[i])) {
          return i;
        }
      }

      return -1;
    }
  }
}
