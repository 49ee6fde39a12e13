/*
 * Shows a timed win or loss banner attached in front of the spawned game camera. When
 * NetworkScores reports a winner, it shows the win panel if the winner's uid is the local
 * player's, and otherwise the fail panel with the winner's name. Both are cleared after 2.5
 * seconds.
 */
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	using UnityEngine.UI;

	public class WinCanvas : MonoBehaviour
	{
		public float Distance;
		public Image WinPanel;
		public Image FailPanel;
		public Text Text;
		private LocalPlayer player;

		void Start ()
		{
			Text.text = string.Empty;
			WinPanel.enabled = false;
			FailPanel.enabled = false;

			player = FindObjectOfType<LocalPlayer> ();

			var scores = FindObjectOfType<NetworkScores> ();
			scores.OnWinner += OnWinner;

			FindObjectOfType<GameCameraSpawn> ().OnSpawn (OnGameCameraSpawned);
		}

		private void OnGameCameraSpawned (PlayerCamera cam)
		{
			// Passing false keeps the local transform values, so the canvas then sits Distance
			// along the local z axis of the camera's direction transform.
			transform.SetParent (cam.Direction, false);
			transform.localPosition = new Vector3 (0, 0, Distance);
		}

		void OnWinner (NetworkScores scores, ScoreItem score)
		{
			if (player.uid.Value == score.uid)
			{
				StartCoroutine (show ("YOU WIN!!!", true));
			}
			else
			{
				StartCoroutine (show ("WINNER:\n" + score.name, false));
			}
		}

		IEnumerator show (string message, bool win)
		{
			Text.text = message;
			if (win)
			{
				WinPanel.enabled = true;
			}
			else
			{
				FailPanel.enabled = true;
			}
			yield return new WaitForSeconds (2.5f);
			Text.text = string.Empty;
			if (win)
			{
				WinPanel.enabled = false;
			}
			else
			{
				FailPanel.enabled = false;
			}
		}
	}
}
