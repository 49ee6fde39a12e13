/*
 * Drives the scoreboard UI from NetworkScores and SingleLevelNetworkManager events. With no remote
 * players it shows only the waiting text, and once any player connects it shows the scores and
 * winner text. Each score update rebuilds the list and restores the default panel color, while a
 * win replaces the list with the winner's name in WinColor until the next update.
 */
using UnityEngine;

namespace Oblerio
{
	using UnityEngine.UI;

	public class GameScoresCanvas : MonoBehaviour
	{
		public Text ScoresText;
		public Text WinnerText;
		public Text WaitPlayersText;
		public Image Image;
		public Color WinColor;
		private Color DefaultColor;

		private NetworkScores scores;
		private SingleLevelNetworkManager manager;

		void Start()
		{
			// Captured before any handler runs, so score updates can restore it after a win tints
			// the panel.
			DefaultColor = Image.color;

			ScoresText.enabled = false;
			WinnerText.enabled = false;
			WaitPlayersText.enabled = true;

			scores = FindObjectOfType<NetworkScores>();
			scores.OnUpdated += OnUpdated;
			scores.OnWinner += OnWinner;

			OnUpdated(scores);

			manager = FindObjectOfType<SingleLevelNetworkManager>();
			manager.OnPlayerConnected += OnPlayerConnect;
			manager.OnPlayerDisconnected += OnPlayerDisconnect;
		}

		void OnPlayerConnect(RemotePlayer obj)
		{
			ScoresText.enabled = true;
			WinnerText.enabled = true;
			WaitPlayersText.enabled = false;
		}

		void OnPlayerDisconnect(RemotePlayer obj)
		{
			// The manager removes the player from RemotePlayers before raising this event, so zero
			// here means the last peer has left.
			if(manager.RemotePlayers.Count == 0)
			{
				ScoresText.enabled = false;
				WinnerText.enabled = false;
				WaitPlayersText.enabled = true;
			}
		}

		void OnUpdated(NetworkScores obj)
		{
			string text =  "     SCORES:     \n";
			foreach(var s in scores.scores)
			{
				if(s.score == 0)
				{
					text += "--";
				}
				else if(s.score<10)
				{
					text += "0"+s.score.ToString();
				}
				else
				{
					text += s.score.ToString();
				}

				text += " "+s.name+"\n";
			}

			ScoresText.text = text;
			WinnerText.text = string.Empty;
			Image.color = DefaultColor;
		}

		void OnWinner(NetworkScores arg1, ScoreItem score)
		{
			ScoresText.text = string.Empty;
			WinnerText.text = "WINNER\n"+score.name;
			Image.color = WinColor;
		}
	}
}
