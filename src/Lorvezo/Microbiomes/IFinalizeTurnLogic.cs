/*
 * Parameterless hook for end-of-turn work; unlike the phase hooks, no element state.
 */
namespace Lorvezo.Microbiomes
{
  public interface IFinalizeTurnLogic
  {
    void ExecuteFinalizeTurnLogic();
  }
}
