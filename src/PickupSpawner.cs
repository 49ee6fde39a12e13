/*
 * Spawns one pickup at this object's position and rotation Delay seconds after the component is
 * enabled, and spawns another Timeout seconds after each pickup. Respawn instantiates the prefab,
 * records it in SpawnedObject, calls the OnSpawned hook, and then subscribes OnPickuped to the
 * pickup's event. OnPickuped clears the reference and schedules the next spawn.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio {

    public class PickupSpawner : MonoBehaviour
    {

        [SerializeField]
        GameObject PickupPrefab;
        [SerializeField]
        float Timeout = 5.0f;

        [SerializeField]
        float Delay;

        public GameObject SpawnedObject;


        bool started;


        void Awake()
        {
        }

        void OnEnable()
        {

            StartCoroutine(Respawn(Delay));
        }

        void OnDisable()
        {


            if(SpawnedObject != null) {
                Destroy(SpawnedObject);
            }
        }

        void OnPickuped(BasePickup pickup)
        {
            SpawnedObject = null;

            // A Timeout of zero or less leaves the spot empty after the first pickup.
            if(Timeout > 0) {
                StartCoroutine(Respawn(Timeout));
            }
        }

        IEnumerator Respawn(float delay)
        {
            if(delay > 0) {
                yield return new WaitForSeconds(delay);
            }

            GameObject go = Instantiate(PickupPrefab) as GameObject;
            go.transform.position = transform.position;
            go.transform.rotation = transform.rotation;

            SpawnedObject = go;
            OnSpawned(go);

            var pickup = go.GetComponent<BasePickup>();
            pickup.OnPickuped += OnPickuped;
        }

        /// <summary>
        /// Subclasses can override this hook to adjust each new pickup before its event is wired
        /// up.
        /// </summary>
        protected virtual void OnSpawned(GameObject go)
        {

        }
     }

}
