/*
 * Provides a GoogleAnalyticsV4 tracker. It reuses one already in the scene, or instantiates Prefab
 * and stamps it with the app's bundle identifier and version, then reports the tracker through
 * Spawned. Exceptions are dropped.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Oblerio
{
    public class GASpawner : PrefabSpawner<GoogleAnalyticsV4>
    {
        /// <summary>
        ///  Префаб вставляется автоматически.
        /// <br/> Если его нет нужно вставить вручную. 
        /// </summary>
        public GameObject Prefab;

        public static GoogleAnalyticsV4 ga;

        void Awake()
        {
            try
            {
                var result = FindObjectOfType<GoogleAnalyticsV4>();

                if (result == null)
                {
                    var instance = Instantiate(Prefab);
                    result = instance.GetComponent<GoogleAnalyticsV4>();

                    result.bundleIdentifier = Application.bundleIdentifier;
                    result.bundleVersion = Application.version;

                    // Analytics reads ga, which is set only when the tracker is created here. A
                    // tracker found already in the scene leaves ga unchanged.
                    ga = result;
                }

                Spawned(result);
            }
            catch (Exception)
            {
                
            }

            
        }

    }
}
