/*
 * Instantiates the camera prefab at this object's position and rotation, under the same parent
 * when there is one, and reports it through Spawned.
 */
using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Инициализация камеры для главного меню
    /// </summary>
    public class SpawnMenuCamera : PrefabSpawner<GameObject>
    {
        public GameObject Prefab;

        void Awake()
        {
            var result = (GameObject)Instantiate(Prefab, transform.position, transform.rotation);

            if (transform.parent != null)
            {
                result.transform.SetParent(transform.parent);
            }

            Spawned(result);
        }
    }

}
