/*
 * In Start, begins loading the named scene asynchronously, additively by default, but skips it
 * when a scene of that name is already loaded.
 */
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    public class LoadScene : MonoBehaviour
    {
        [SerializeField] LoadSceneMode loadSceneMode = LoadSceneMode.Additive;
        [SerializeField, NonEmpty] string sceneName = string.Empty;

        void Start()
        {
            if (!SceneManager.GetSceneByName(sceneName).isLoaded)
                SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
        }
    }
}
