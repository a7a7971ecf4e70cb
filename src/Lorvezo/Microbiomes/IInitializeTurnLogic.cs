/*
 * Turn-start hook receiving one ElementView.ElementState; implementers define its work.
 */
namespace Lorvezo.Microbiomes
{
  public interface IInitializeTurnLogic
  {
    #region INSTANCE_METHODS

    void ExecuteInitializeTurnLogic(ElementView.ElementState elementState);

    #endregion
  }
}
