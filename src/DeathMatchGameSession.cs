/*
 * Ends a deathmatch round when NetworkScores reports a winner. The local player dies and respawns
 * through the base session. Every remote player is then hidden, with a death effect spawned at its
 * position, one each 0.1 s.
 */
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	public class DeathMatchGameSession : GameSession
	{
		public NetworkObject PlayerDropoutPrefab;
	
		protected override void OnInit ()
		{
			var scores = GameObject.FindObjectOfType<NetworkScores> ();
			scores.OnWinner += OnWinner;	
		}

		void OnWinner (NetworkScores scores, ScoreItem score)
		{
			StartCoroutine (Reboot ());
		}

		IEnumerator Reboot ()
		{
			// Skipped when a die-and-respawn coroutine is already stored, so the local player is
			// not killed twice.
			if (DieAndRespawnCoroutine == null)
			{
				var local_payer = GameObject.FindObjectOfType<LocalPlayer> ();
				InstantiatePlayerDeathPrefab (local_payer.transform.position, Quaternion.identity);
				DieAndRespawnCoroutine = StartCoroutine (DieAndRespawn (local_payer.Player));
			}

			var manager = FindObjectOfType<SingleLevelNetworkManager> ();
			var wait1 = new WaitForSeconds (0.1f);
			foreach (var remote in manager.RemotePlayers)
			{
				remote.Value.gameObject.SetActive (false);
				InstantiatePlayerDeathPrefab (remote.Value.transform.position, Quaternion.identity);
				yield return wait1;	
			}
		}
	}
}
