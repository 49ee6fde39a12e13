/*
 * Places PlayerBody on a randomly chosen object tagged SpawnPoint, copying that object's position
 * and rotation. Start collects the tagged objects once and then spawns immediately. Respawn logs
 * an error and leaves the body where it is if no points were found. RpcSpawn instead takes an
 * explicit position and Euler angles.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    /// <summary>
    /// Allow instanciate (replace existing) player into some spawn point
    /// </summary>
    public class PlayerSpawnPosition : MonoBehaviour {

        [SerializeField]
        Transform PlayerBody;

        private GameObject[] points;

        void Start() {
            points = GameObject.FindGameObjectsWithTag("SpawnPoint");
            Respawn();
   
        }

        public void Respawn()
        {
            if(!validate()) {
                return;
            }

            // Range with int arguments excludes the upper bound, so every collected point can be
            // picked and none is out of range.
            int index = Random.Range(0, points.Length);
            
            GameObject point = points[index];

            PlayerBody.position = point.transform.position;
            PlayerBody.rotation = point.transform.rotation;
        }

        void RpcSpawn(Vector3 pos, Vector3 rot)
        {
            PlayerBody.position = pos;
            PlayerBody.rotation = Quaternion.Euler(rot);
        }

        bool validate()
        {
            if(points.Length == 0) {
                Debug.LogError("[PlayerSpawnPosition] no Spawn Points (" + gameObject.name + ")");
                return false;
           }
            return true;
        }
        

    }
}
