/*
 * Consumer contract: a has-eaten flag plus sequences of eaten fragment and element states.
 */
using System.Collections.Generic;

namespace Lorvezo.Microbiomes
{
  public interface IConsumer
  {
    bool GetHasEaten();

    IEnumerable<FragmentView.FragmentState> GetEatenFragmentStates();

    IEnumerable<ElementView.ElementState> GetEatenElementStates();
  }
}
