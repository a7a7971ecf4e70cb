namespace Lorvezo.Microbiomes
{
  /// <summary>
  /// The two families of placeable, matching FragmentView and ElementView states, and Empty for
  /// ground with neither.
  /// </summary>
  public enum PlaceableTypes
  {
    Fragments,
    Elements,
    Empty
  }
}
