/*
 * Spawns enemies one at a time, five seconds apart, at child positions at least 20 units from the
 * target, until EnemyCountMaximum have been created. The target is either the fixed EnemyTarget
 * or, with TargetToPlayer, the player passed to PlayerSpawn's spawn callback, and in that case
 * spawning starts only after the callback fires. Each enemy gets a random uniform scale, and
 * smaller ones move faster.
 */
using System;
using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Управляет спавном противников.
    /// </summary>
    public class EnemyManager : MonoBehaviour
    {
        /// <summary>
        /// Префаб Врага
        /// </summary>
        public GameObject EnemyPrefab;

        /// <summary>
        /// Желаемое количество врагов на сцене
        /// </summary>
        public int EnemyCountMaximum = 15;

        /// <summary>
        /// Цель, к которой будут стремится враги
        /// </summary>
        public Transform EnemyTarget;

        /// <summary>
        /// Следует ли за игроком?
        /// </summary>
        public bool TargetToPlayer;

        /// <summary>
        /// Диапазон масштабов врагов при появлении
        /// </summary>
        public Vector2 ScaleRange;

        Vector3[] spawn_points;
        GameObject player;
        int enemy_count;

        void Start()
        {
            // The children's world positions are copied once, at start.
            spawn_points = new Vector3[transform.childCount];

            for (int i = 0; i < transform.childCount; i++)
            {
                spawn_points[i] = transform.GetChild(i).position;
            }

            if (TargetToPlayer)
            {
                FindObjectOfType<PlayerSpawn>().OnSpawn(OnPlayerSpawn);
            }
            else
            {
                Invoke("Spawn", 0);
            }
        }

        void OnPlayerSpawn(GameObject player)
        {
            this.player = player;

            Invoke("Spawn", 0);
        }

        void Spawn()
        {
            Vector3 target = TargetToPlayer ? player.transform.position : EnemyTarget.position;

            // Requires at least one point 20 or more units away before the random search below,
            // because without one the while loop would never end. If none qualifies, it retries in
            // five seconds.
            if (!Array.Exists(spawn_points, p => Vector3.Distance(target, p) >= 20))
            {
                Invoke("Spawn", 5);
                return;
            }

            Vector3 spawn_point = spawn_points[UnityEngine.Random.Range(0, spawn_points.Length)];

            while (Vector3.Distance(target, spawn_point) < 20)
            {
                spawn_point = spawn_points[UnityEngine.Random.Range(0, spawn_points.Length)];
            }

            GameObject enemy_object = (GameObject)Instantiate(EnemyPrefab, spawn_point, Quaternion.identity);

            Enemy enemy = enemy_object.GetComponent<Enemy>();

            float rnd_scale = UnityEngine.Random.Range(ScaleRange.x, ScaleRange.y);

            enemy_object.transform.localScale = new Vector3(rnd_scale, rnd_scale, rnd_scale);
            // The speed factor is 1 + (largest scale − chosen scale). With ScaleRange (0.5, 1.5)
            // and a scale of 0.7, speed is multiplied by 1.8, while the largest scale keeps the
            // prefab's speed.
            enemy_object.GetComponent<NavMeshAgent>().speed *= 1 + (ScaleRange.y - rnd_scale);

            //Делаем более высокий звук у врагов с меньшим масштабом, но только 6 первыx
            if (enemy_count < 6)
                enemy_object.GetComponent<AudioSource>().pitch *= 1 + (ScaleRange.y - rnd_scale);
            else
                enemy_object.GetComponent<AudioSource>().enabled = false;

            if (TargetToPlayer)
            {
                enemy.NavTarget = player.transform;
            }
            else
            {
                enemy.NavTarget = EnemyTarget;
            }


            // This count drives both the six-sound cutoff and the stop: once it reaches
            // EnemyCountMaximum, no further Spawn is scheduled.
            enemy_count += 1;

            if (enemy_count < EnemyCountMaximum)
            {
                Invoke("Spawn", 5);
            }


        }

    }
}
