using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Oblerio
{
    /// <summary>
    /// Узел игры
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Событие смены сцены
        /// </summary>
        public static event Action<string> OnChangeScene;

        /// <summary>
        /// Загрузка сцены по имени
        /// </summary>
        /// <param name="name">Имя сцены</param>
        public static void ChangeScene(string name)
        {
            UnityEngine.Debug.Log("Game.ChangeScene: " + name);

            if (OnChangeScene != null)
                OnChangeScene(name);

            SceneManager.LoadScene(name);
        }
    }
}
