/*
 * Movement-phase hook invoked with one ElementView.ElementState; behaviour lives in implementers.
 */
namespace Lorvezo.Microbiomes
{
  public interface IMovementPhaseLogic
  {
    #region PROPERTIES
 


    #endregion
    #region INSTANCE_METHODS

    void ExecuteMovementPhaseLogic(ElementView.ElementState elementState);

    #endregion
  }
}
