namespace Lorvezo.Microbiomes
{
  /// <summary>
  /// How a placeable was destroyed. NoneYet is the value before any destruction has happened.
  /// </summary>
  public enum DestructionType
  {
    NoneYet,
    Starvation,
    Consumption,
    OutsideGameLogic
  }
}
