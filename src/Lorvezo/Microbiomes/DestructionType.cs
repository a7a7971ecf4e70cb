namespace Lorvezo.Microbiomes
{
  /// <summary>
  /// How a placeable was destroyed. None is the value before any destruction has happened.
  /// </summary>
  public enum DestructionType
  {
    None,
    Starvation,
    Consumption,
    OutsideGameLogic
  }
}
