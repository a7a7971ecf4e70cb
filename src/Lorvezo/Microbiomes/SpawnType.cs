/*
 * Enum with three spawn kinds: DesignTime, Reproduction and Placement; no logic.
 */
namespace Lorvezo.Microbiomes
{
  public enum SpawnType
  {
    DesignTime,
    Reproduction,
    Placement
  }
}
