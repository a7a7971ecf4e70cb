/*
 * Generic MonoBehaviour base marked ExecuteInEditMode, with TView limited to MonoBehaviour types.
 * It declares no members.
 */
using UnityEngine;

namespace Lorvezo.Microbiomes
{
	[ExecuteInEditMode]
	public abstract class ViewUpdaterAtDesignTime <TView> : MonoBehaviour
		where TView : MonoBehaviour
	{
	}
}
