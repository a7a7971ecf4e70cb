/*
 * Pools one AvailableElementButton per entry of the active state's AvailableElements, which
 * GetContent supplies to the pooling base class; Iterator exposes the pooled buttons as a
 * read-only collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lorvezo.UIUtils;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class AvailableElementsController : APoolControllerWContent<AvailableElementButton, AvailableElementDefinition.AvailableElementState>
    {
        [SerializeField] [NonNull] private StateManager stateManager;
        public ReadOnlyCollection<AvailableElementButton> Iterator => Iter;

        protected override IEnumerable<AvailableElementDefinition.AvailableElementState> GetContent()
        {
            return stateManager.ActiveState.AvailableElements;
        }
    }
}
