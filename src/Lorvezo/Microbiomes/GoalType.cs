/*
 * Enum listing four goal kinds by name; it carries no logic.
 */
namespace Lorvezo.Microbiomes
{
  public enum GoalType
  {
    TargetNumberOfPlaceables,
    OnlyOneKindOfPlaceable,
    MoreOfOneThanAnother,
    PlaceableOnTile
  }
}
