using UnityEngine;

namespace Oblerio
{

    /// <summary>
    /// Объект пулла. Настройка изменений объекта: активация, деактивация, таймаут
    /// </summary>
    public class PoolItem : MonoBehaviour
    {

        bool is_active;

        /// <summary>
        /// Находится ли объект в активном состоянии
        /// </summary>
        public bool IsActive
        {
            get { return is_active; }
        }

        /// <summary>
        /// Установка позиции объекта
        /// </summary>
        /// <param name="pos">Позиция</param>
        /// <param name="rot">Вращение</param>
        public void SetTransform(Vector3 pos, Quaternion rot)
        {
            transform.position = pos;
            transform.rotation = rot;
        }

        /// <summary>
        /// Отложенное освобождение объекта
        /// </summary>
        /// <param name="delay">Отсрочка в секундах</param>
        public void AutoRelease(float delay)
        {
            Invoke("Release", delay);
        }

        /// <summary>
        /// Активация объекта
        /// </summary>
        public virtual void Activate()
        {
            is_active = true;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Активация объекта с параметрицией позицией
        /// </summary>
        /// <param name="pos">Новая позиция</param>
        /// <param name="rot">Новая вращение</param>
        public void Activate(Vector3 pos, Quaternion rot)
        {
            SetTransform(pos, rot);
            Activate();
        }

        /// <summary>
        /// Деактивация объекта
        /// </summary>
        public virtual void Release()
        {
            is_active = false;
            CancelInvoke("Release");

            gameObject.SetActive(false);
        }

    }
}
