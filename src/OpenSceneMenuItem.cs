using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Oblerio
{
    /// <summary>
    /// Открывает другую сцену
    /// </summary>
    public class OpenSceneMenuItem : MenuButton
    {
        /// <summary>
        /// Name of the Scene
        /// </summary>
        public string SceneName;

        Coroutine coroutine;

        /// <summary>
        /// Load Scene Event
        /// </summary>
        protected override void OnClick()
        {
            if (coroutine == null)
            {
                coroutine = StartCoroutine(LoadScene());
            }
        }

        IEnumerator LoadScene()
        {
            Analytics.LogEvent("MenuItem.OpenScene", gameObject.name + ": " + SceneName, "label", 1);

            // LoadScene
            if (Fade.FadeOut())
                yield return new WaitForSeconds(2);

            SceneManager.LoadScene(SceneName);
        }
    }

}
