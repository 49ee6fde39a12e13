/*
 * Reuses a PoolManager already in the scene or instantiates Prefab at the origin. The new object
 * is named after the prefab, without Unity's "(Clone)" suffix, and the result is reported through
 * Spawned.
 */
using UnityEngine;

namespace Oblerio
{
    public class SpawnPoolManager : PrefabSpawner<PoolManager>
    {
        public GameObject Prefab;

        void Awake()
        {
            var result = FindObjectOfType<PoolManager>();

            if (result == null)
            {
                var resultGO = (GameObject)Instantiate(Prefab, Vector3.zero, Quaternion.identity);
                resultGO.name = Prefab.name;
                result = resultGO.GetComponent<PoolManager>();
            }

            Spawned(result);
        }

        
    }
}
