/*
 * Holds a spawned object and hands it to callbacks. OnSpawn calls back at once when the object is
 * already set and queues the callback otherwise. Spawned, called by a subclass, stores the object
 * and runs and clears the queue.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Oblerio
{
    public class PrefabSpawner<T> : MonoBehaviour
    {
        private T obj;
        private List<System.Action<T>> OnSpawnCallbacks = new List<System.Action<T>>();

        protected void Spawned(T obj)
        {
            this.obj = obj;
            foreach (var callback in OnSpawnCallbacks)
            {
                callback(obj);
            }
            // Clearing the queue means each queued callback runs once; later registrations are
            // called directly.
            OnSpawnCallbacks.Clear();
        }

        public void OnSpawn(System.Action<T> callback)
        {
            if (obj != null)
            {
                callback(obj);
            }
            else
            {
                OnSpawnCallbacks.Add(callback);
            }
        }
    }
}
