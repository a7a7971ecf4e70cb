/*
 * Production-phase hook taking one ElementView.ElementState; implementers supply all behaviour.
 */
namespace Lorvezo.Microbiomes
{
  public interface IProductionPhaseLogic
  {
    #region PROPERTIES



    #endregion
    #region INSTANCE_METHODS

    void ExecuteProductionPhaseLogic(ElementView.ElementState elementState);

    #endregion
  }
}
