/*
 * A singleton that survives scene loads and keeps one pool of reusable PoolItem instances per
 * prefab, keyed by the prefab's name. Pool(name) returns the first inactive instance or creates a
 * new one under the manager. The other overloads then activate it at a position and can schedule
 * its release. Game.OnChangeScene releases every instance before the new scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Дерево объектов пулла. Ответственно за поиск свободных объектов в нужной иерархии
    /// </summary>
    public class PoolManager : MonoBehaviour
    {

        static PoolManager Instance;

        /// <summary>
        /// Все префабы, объявленные в сцене
        /// </summary>
        public GameObject[] Prefabs;

        /// <summary>
        /// Propt: имя 
        /// <br/> Value: пулл
        /// </summary>
        Dictionary<string, ObjectPool> Pools;

        void Awake()
        {
            // Any later manager, such as one in a newly loaded scene, destroys itself, so the
            // first manager keeps its pools.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);

            Pools = new Dictionary<string, ObjectPool>();

            foreach (var prefab in Prefabs)
            {
                // Prefab names must be unique, because Dictionary.Add throws on a duplicate key.
                Pools.Add(prefab.name, new ObjectPool(prefab));
            }
            Game.OnChangeScene += OnChangeScene;
        }

        void OnChangeScene(string obj)
        {
            foreach (var pool in Pools)
            {
                
                // Calls Release on every instance, active or not, so items handed out in the old
                // scene go back to the pool.
                foreach (var instance in pool.Value.instances)
                {
                    instance.Release();
                }
            }
        }

        /// <summary>
        /// Получение объекта пула
        /// </summary>
        /// <param name="name">Имя</param>
        /// <returns></returns>
        public static PoolItem Pool(string name)
        {

            if (Instance == null)
            {
                Debug.LogError("ObjectPoolingManager.Instance == null");
                return null;
            }

            if (!Instance.Pools.ContainsKey(name))
            {
                Debug.LogError("ObjectPoolingManager.Pools not ContainsKey: " + name);
                return null;
            }

            var pool = Instance.Pools[name];

            for (int i = 0; i < pool.instances.Count; i++)
            {
                var instance = pool.instances[i];
                // The item returned here is not activated yet, so the caller must call Activate,
                // or another Pool call can return it again.
                if (instance.IsActive == false)
                    return instance;
            }

            var instanceGO = Instantiate(pool.prefab);
            // Parenting to the manager, which survives scene loads, keeps the instance alive
            // across scenes. Setting worldPositionStays to true keeps the prefab's world position.
            instanceGO.transform.SetParent(Instance.transform, true);
            instanceGO.name = name;
            var result = instanceGO.GetComponent<PoolItem>();

            if (result == null)
            {
                Debug.LogError("ObjectPoolingManager: prefab is not ObjectPoolItem: " + name);
                return null;
            }

            // A new instance joins the pool only when it has a PoolItem.
            pool.instances.Add(result);
            return result;
        }

        public static PoolItem Pool(string name, Vector3 pos, Quaternion rot)
        {
            var instance = Pool(name);
            instance.Activate(pos, rot);

            return instance;
        }

        public static PoolItem Pool(string name, Vector3 pos, Quaternion rot, float autorelease)
        {
            var instance = Pool(name);
            instance.Activate(pos, rot);
            // AutoRelease invokes Release after the delay. Release cancels any invoke still
            // pending, so releasing early does not release the item again later.
            instance.AutoRelease(autorelease);

            return instance;
        }


        /// <summary>
        /// Пулл
        /// </summary>
        public class ObjectPool
        {

            /// <summary>
            /// Список инстансов
            /// </summary>
            public List<PoolItem> instances;

            /// <summary>
            /// Префаб
            /// </summary>
            public GameObject prefab;

            public ObjectPool(GameObject prefab)
            {
                this.instances = new List<PoolItem>();
                this.prefab = prefab;
            }
        }

    }
}
