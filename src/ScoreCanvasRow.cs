/*
 * Holds inspector-assigned image and text references for one scoreboard row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class ScoreCanvasRow : MonoBehaviour
	{
		public Image ScorePanel;
		public Text ScoreText;
		public Image NamePanel;
		public Text NameText;
		public ScoreCanvasRow()
		{
		}
		void Start()
		{
		}
	}
}
