/*
 * Base for pooled template instances, each of which must implement Reload and Reset.
 */
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public abstract class ATemplate : MonoBehaviour
    {
        public abstract void Reload();
        public abstract void Reset();
    }
}
