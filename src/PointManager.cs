/*
 * Spawns one pickup point at start and another after each pickup, both chosen at random from child
 * positions and kept at least 20 units from the previous point where possible. The first pickup
 * also activates the EnemyManager object. Each point gets a vertical light line up to height 70.
 */
using UnityEngine;

namespace Oblerio
{
    public class PointManager : MonoBehaviour
    {
        public GameObject PointPrefab;
        public Material PointLightMaterial;
        public GameObject EnemyManager;

        Vector3[] spawn_points;

        void Start()
        {
            spawn_points = new Vector3[transform.childCount];

            for (int i = 0; i < transform.childCount; i++)
            {
                spawn_points[i] = transform.GetChild(i).position;
            }

            // Passing Vector3.zero as the previous position keeps the first point, where possible,
            // at least 20 units from the world origin.
            SpawnRandom(Vector3.zero);
        }

        void Update()
        {
            this.PointLightMaterial.mainTextureOffset += new Vector2(Time.deltaTime / 1, Time.deltaTime / 1);
        }

        void SpawnAllPoints()
        {
            foreach (var spawn_point in spawn_points)
            {
                Spawn(spawn_point);
            }

        }

        void SpawnRandom(Vector3 prev_pos)
        {
            Vector3 spawn_point = spawn_points[UnityEngine.Random.Range(0, spawn_points.Length)];
            // The loop runs only when some point is far enough away, so it always ends. Otherwise
            // the first random pick is used even if it is close.
            bool any_far = System.Array.Exists(spawn_points, p => Vector3.Distance(prev_pos, p) >= 20);

            while (any_far && Vector3.Distance(prev_pos, spawn_point) < 20)
            {
                spawn_point = spawn_points[UnityEngine.Random.Range(0, spawn_points.Length)];
            }

            Spawn(spawn_point);
        }

        void Spawn(Vector3 pos)
        {
            var point_object = (GameObject)Instantiate(PointPrefab, pos, Quaternion.identity);

            point_object.GetComponent<PointBox>().OnPickuped += OnPointPickup;

            var light = point_object.GetComponent<LineRenderer>();
            light.SetPosition(0, pos);
            light.SetPosition(1, new Vector3(pos.x, 70, pos.z));
        }

        void OnPointPickup(PointBox point)
        {
            // Unsubscribes first, so a point can trigger only one follow-up spawn.
            point.OnPickuped -= OnPointPickup;

            SpawnRandom(point.transform.position);

            if (EnemyManager.activeSelf == false)
                EnemyManager.SetActive(true);
        }


    }
}
