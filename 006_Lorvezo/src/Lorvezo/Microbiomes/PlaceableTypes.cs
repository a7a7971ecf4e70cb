namespace Lorvezo.Microbiomes
{
  /// <summary>
  /// The two families of placeable, matching FragmentView and ElementView states.
  /// </summary>
  public enum PlaceableTypes
  {
    Fragments,
    Elements
  }
}
