/*
 * Copies the source into an array and sorts an array of positions with Array.Sort, using the
 * context as an IComparer<int>. It then yields the elements in the sorted position order. Sorting
 * positions lets the context use precomputed keys and break ties by original index.
 */
using System;
using System.Collections.Generic;

namespace UniLinq
{
  internal class QuickSort<TElement>
  {
    private TElement[] elements;
    private int[] indexes;
    private SortContext<TElement> context;

    private QuickSort(IEnumerable<TElement> source, SortContext<TElement> context)
    {
      List<TElement> list = new List<TElement>();
      foreach (TElement element in source)
        list.Add(element);
      this.elements = list.ToArray();
      this.indexes = CreateIndexes(elements.Length);
      this.context = context;
    }

    private static int[] CreateIndexes(int length)
    {
      int[] indexes = new int[length];
      for (int i = 0; i < length; i++)
        indexes[i] = i;
      return indexes;
    }

    private void PerformSort()
    {
      // With 0 or 1 elements nothing is compared, and the context is never initialised.
      if (elements.Length <= 1)
        return;
      context.Initialize(elements);
      Array.Sort<int>(indexes, context);
    }

    /// <summary>
    /// As an iterator, it copies and sorts only when enumeration begins.
    /// </summary>
    public static IEnumerable<TElement> Sort(IEnumerable<TElement> source, SortContext<TElement> context)
    {
      QuickSort<TElement> sorter = new QuickSort<TElement>(source, context);
      sorter.PerformSort();
      for (int i = 0; i < sorter.elements.Length; i++)
        yield return sorter.elements[sorter.indexes[i]];
    }
  }
}
