/*
 * Instantiates the player body prefab at this transform in Awake and hands its Player to Spawned,
 * so components that ask OnSpawn before or after get the same Player.
 */
using UnityEngine;

namespace Oblerio
{
    public class PlayerBodySpawn : PrefabSpawner<Player>
    {
        public GameObject Prefab;

        void Awake()
        {
            var body = (GameObject)Instantiate(Prefab, transform.position, transform.rotation);

            Spawned(body.GetComponent<Player>());
        }
    }
}
