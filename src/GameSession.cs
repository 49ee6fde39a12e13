/*
 * The session of a level. It watches the spawned player's health: at zero the death prefab appears
 * where the player fell, the body hides, and after RespawnDelay seconds it returns at a spawn point
 * with health restored. Complete keeps the level and its time for the mission-complete scene,
 * stores the time and loads the next level. Subclasses add their rules in OnInit.
 */
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	public class GameSession : MonoBehaviour
	{
		public GameObject PlayerDeathPrefab;
		public float RespawnDelay = 3;

		/// <summary>
		/// The running DieAndRespawn, or null; a death while it runs starts no second one.
		/// </summary>
		protected Coroutine DieAndRespawnCoroutine;

		void Start ()
		{
			OnInit ();

			var spawn = FindObjectOfType<PlayerBodySpawn> ();
			if (spawn != null)
			{
				spawn.OnSpawn (OnPlayerBodySpawned);
			}
		}

		protected virtual void OnInit ()
		{
		}

		void OnPlayerBodySpawned (Player player)
		{
			player.Health.OnPlayerDead += OnPlayerDead;
		}

		void OnPlayerDead (Player player, int source_id)
		{
			if (DieAndRespawnCoroutine == null)
			{
				InstantiatePlayerDeathPrefab (player.transform.position, Quaternion.identity);
				DieAndRespawnCoroutine = StartCoroutine (DieAndRespawn (player));
			}
		}

		protected IEnumerator DieAndRespawn (Player player)
		{
			player.HideBody ();

			yield return new WaitForSeconds (RespawnDelay);

			player.Spawner.Respawn ();
			player.Health.Restore ();
			player.ShowBody ();

			DieAndRespawnCoroutine = null;
		}

		public void InstantiatePlayerDeathPrefab (Vector3 pos, Quaternion rot)
		{
			if (PlayerDeathPrefab == null)
				return;

			Instantiate (PlayerDeathPrefab, pos, rot);
		}

		public void Complete ()
		{
			var p = MissionCompleteParams.Create ();
			p.Level = Application.loadedLevelName;
			p.Time = Time.timeSinceLevelLoad;

			LevelTime.SetLevelTime (p.Level, p.Time);

			LevelSequence.NextLevel ();
		}
	}
}
