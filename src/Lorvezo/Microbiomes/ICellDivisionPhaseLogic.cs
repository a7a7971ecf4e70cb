/*
 * Single hook, called with an ElementView.ElementState, for cell-division phase behaviour.
 */
namespace Lorvezo.Microbiomes
{
  public interface ICellDivisionPhaseLogic
  {
    #region PROPERTIES



    #endregion
    #region INSTANCE_METHODS

    void ExecuteCellDivisionPhaseLogic(ElementView.ElementState elementState);

    #endregion
  }
}
