/*
 * Tints each entry's image with highlightColor while its finite state is active, and with a shared
 * normal colour otherwise. The normal colour is read from the first entry's image in Start. So
 * entries must not be empty, because indexing an empty list throws, and Start must run before
 * Reload or Reset.
 */
using System.Collections.Generic;
using Lorvezo.Extensions;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.UI;
using NonSerializedAttribute = System.NonSerializedAttribute;

namespace Lorvezo.Microbiomes
{
  [System.Serializable]
  public class PhaseHighlighterEntry
  {
    [SerializeField] [NonNull] private FiniteState.FiniteState state;
    [SerializeField] [NonNull] private Image              image;
    public FiniteState.FiniteState State => state;
    public Image                     Image => image;
  }
  public class PhaseHighlighter : MonoBehaviour
  {
    [SerializeField] private List<PhaseHighlighterEntry> entries = new List<PhaseHighlighterEntry>();
    [SerializeField] private Color highlightColor;

    /// <summary>
    /// Until Start runs this holds default(Color), with every component zero.
    /// </summary>
    [NonSerialized] private Color normalColor;

    private void OnValidate()
    {
      entries.ValidateNonEmpty();
    }

    public void Start()
    {
      normalColor = entries[0].Image.color;
    }

    public void Reload()
    {
      entries.ForEach(e =>
      {
        e.Image.color = e.State.IsActive ? highlightColor : normalColor;
      });

    }

    /// <summary>
    /// Returns every image to the normal colour, whichever state is active.
    /// </summary>
    public void Reset()
    {
      entries.ForEach(e => {
        e.Image.color = normalColor;
      });
    }
  }
}
