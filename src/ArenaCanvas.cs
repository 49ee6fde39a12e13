/*
 * Fills ScoreRowsRoot with ten placeholder score rows stacked 155 units apart.
 */
namespace Oblerio
{
	using UnityEngine;
	using UnityEngine.UI;

	public class ArenaCanvas : MonoBehaviour
	{
		public ScoreCanvasRow ScoreCanvasRowPrefab;
		public Transform ScoreRowsRoot;

		private void Start()
		{
			for (int i = 0; i < 10; i ++)
			{
				var scr = Instantiate(ScoreCanvasRowPrefab);
				scr.transform.SetParent(ScoreRowsRoot, false);

				var rect = scr.transform as RectTransform;
				// Row 3 sits at y -465 and gets the id "03"; since i stays below 10, every id gets
				// a leading zero.
				rect.localPosition = new Vector3(0, -i * 155, 0);

				var id = i < 10 ? "0" + i.ToString() : i.ToString();
				scr.ScoreText.text = id;
				scr.NameText.text = "Player Device " + id;
			}
		}
	}
}
