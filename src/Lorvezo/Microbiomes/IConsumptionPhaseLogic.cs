/*
 * Single hook for consumption-phase behaviour, invoked with one ElementView.ElementState.
 */
namespace Lorvezo.Microbiomes
{
  public interface IConsumptionPhaseLogic
  {
    #region PROPERTIES



    #endregion
    #region INSTANCE_METHODS

    void ExecuteConsumptionPhaseLogic(ElementView.ElementState elementState);

    #endregion
  }
}
