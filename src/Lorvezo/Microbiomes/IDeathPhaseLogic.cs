/*
 * Death-phase hook taking one ElementView.ElementState; implementers define its effect entirely.
 */
namespace Lorvezo.Microbiomes
{
  public interface IDeathPhaseLogic
  {
    #region PROPERTIES



    #endregion
    #region INSTANCE_METHODS

    void ExecuteDeathPhaseLogic(ElementView.ElementState elementState);

    #endregion
  }
}
