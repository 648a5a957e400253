namespace UniLinq
{
  /// <summary>
  /// Order of an OrderedSequence: Descending reverses the comparer's result.
  /// </summary>
  internal enum SortDirection
  {
    Ascending,
    Descending
  }
}
