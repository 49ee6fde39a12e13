using UnityEngine;
using UnityEngine.EventSystems;

namespace Oblerio
{
    /// <summary>
    /// Конфиг главного меню. Трансферирует камеру в Canvas и EventSystem
    /// </summary>
    public class MenuCamera : MonoBehaviour
    {
        /// <summary>
        /// Текущая камера игрока
        /// </summary>
        public Camera MainCamera;

        void Start()
        {
       
            //ищем все меню игрока и перемещаем его камеру в render camera канвасов, которые раб в режиме работы с камер
            var all_canvas = FindObjectsOfType<Canvas>();
            foreach (var canvas in all_canvas)
            {
                if (canvas.renderMode == RenderMode.WorldSpace 
                    && canvas.worldCamera == null)
                {
                    canvas.worldCamera = MainCamera;
                }
            }

            
            //ищем все EventSysterm и назначаем GazeInputModule, если такового нет
            var all_event_system = FindObjectsOfType<EventSystem>();

            foreach (var eventSystem in all_event_system)
            {
                var gaze_input = eventSystem.GetComponent<GazeInputModule>();

                if (gaze_input == null)
                {
                    eventSystem.gameObject.AddComponent(typeof(GazeInputModule));
                }
            }

        }
    }
}
