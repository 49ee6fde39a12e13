using System.Collections;
using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Загрузчик сцен. Используется для отображения заставок при загрузке и претворном автоматическом переходе в меню.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        /// <summary>
        /// Время до загрузки следующей сцены. Если 0 - сцена загружается сразу.
        /// </summary>
        public float Timeout;

        IEnumerator Start()
        {
            if (Timeout == 0)
            {
                LevelSequence.NextLevel();
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(Timeout - 2);
                var fade = FindObjectOfType<Fade>();
                fade.StartCoroutine(fade.FadeOut(fade.AutoFadeinSpeed));
                yield return new WaitForSeconds(2);
                LevelSequence.NextLevel();
            }
        }

        /// <summary>
        /// Проверка - проходил ли пользователь Туториал
        /// </summary>
        public static bool IsTutorCompleted()
        {
            return PlayerPrefs.HasKey("TutorIsCompleted");
        }

        /// <summary>
        /// Завершение Туториала
        /// </summary>
        public static void SetTutorIsCompleted()
        {
            PlayerPrefs.SetInt("TutorIsCompleted", 1);
            PlayerPrefs.Save();
        }
    }
}
