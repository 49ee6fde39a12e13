/*
 * Checks the on-screen text components: the HUD log's row stacking, limit and expiry; LogUI
 * replaying lines written before it existed; the version label; and the arena score rows. HudLog
 * builds a row prefab 40 units tall, so stacked rows sit at y 0, −40 and so on, newest at the top.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class HudTests : WorldTest
	{
		static HudLogCanvas HudLog(int limit)
		{
			var row = Host.Prefab("Row", typeof(RectTransform), typeof(Image), typeof(HudLogRow));
			((RectTransform)row.transform).rect = new Rect(0, 0, 300, 40);
			row.GetComponent<Image>().color = new Color(0, 0, 0, 0.8f);
			row.GetComponent<HudLogRow>().Text = Build.Child<Text>(row, "Label");
			return Build.Add<HudLogCanvas>("HudLog", c => { c.HudLogRowPrefab = row.GetComponent<HudLogRow>(); c.MessageLimit = limit; }, typeof(RectTransform));
		}

		/// <summary>The rows on screen, top first, as "text@y".</summary>
		static string[] Shown(HudLogCanvas canvas)
		{
			return canvas.GetComponentsInChildren<HudLogRow>().OrderByDescending(r => r.transform.localPosition.y)
				.Select(r => r.Text.text + "@" + r.transform.localPosition.y).ToArray();
		}

		[Fact]
		public void Hud_log_shows_newest_first_stacked_and_drops_each_row_after_its_time()
		{
			var canvas = HudLog(4);
			// The first message gets 1 as its time argument. After Run(1) its row is gone, while
			// the second message stays at the top.
			HudLogCanvas.Write("first", 1);
			Host.Step();
			HudLogCanvas.Write("second");
			Host.Step(2);
			Assert.Equal(new[] { "second@0", "first@-40" }, Shown(canvas));
			Host.Run(1);
			Assert.Equal(new[] { "second@0" }, Shown(canvas));
		}

		[Fact]
		public void Hud_log_keeps_at_most_MessageLimit_rows()
		{
			var canvas = HudLog(2);
			foreach (var message in new[] { "a", "b", "c" })
			{
				HudLogCanvas.Write(message);
				Host.Step();
			}
			// With a limit of 2, the oldest row, a, is dropped and the newest, c, is on top.
			Host.Step();
			Assert.Equal(new[] { "c@0", "b@-40" }, Shown(canvas));

			// Two messages in one frame still leave no more than the limit.
			HudLogCanvas.Write("d");
			HudLogCanvas.Write("e");
			Host.Step(2);
			Assert.Equal(new[] { "e@0", "d@-40" }, Shown(canvas));
		}

		[Fact]
		public void LogUI_replays_lines_written_before_it_existed_then_puts_new_ones_on_top()
		{
			((List<string>)typeof(LogUI).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// The static cache is cleared first so lines from earlier tests are not replayed.
			// "one" and 2 are written while no LogUI exists; once it does, they appear under
			// "three", newest first, each ending in a newline.
			LogUI.Write("one");
			LogUI.Write((object)2);
			var text = Build.Add<LogUI>("Log", null, typeof(Text)).GetComponent<Text>();
			LogUI.Write("three");
			Assert.Equal("three\n2\none\n", text.text);
		}

		[Fact]
		public void Version_label_gets_the_game_version_appended()
		{
			var label = Build.Text("Version");
			label.text = "Oblerio ";
			label.gameObject.AddComponent<AppendGameVersion>();
			Host.Step();
			// The component appends v1.0 to the text already in the label.
			Assert.Equal("Oblerio v1.0", label.text);
		}

		[Fact]
		public void Arena_canvas_stacks_ten_numbered_score_rows()
		{
			var prefab = Host.Prefab("ScoreRow", typeof(RectTransform), typeof(ScoreCanvasRow));
			var row = prefab.GetComponent<ScoreCanvasRow>();
			row.ScoreText = Build.Child<Text>(prefab, "Score");
			row.NameText = Build.Child<Text>(prefab, "Name");
			var root = new GameObject("Rows", typeof(RectTransform)).transform;
			Build.Add<ArenaCanvas>("Arena", a => { a.ScoreCanvasRowPrefab = row; a.ScoreRowsRoot = root; });
			Host.Step();

			var rows = root.GetComponentsInChildren<ScoreCanvasRow>();
			// One prefab yields ten rows. The row at index 3 sits at y −465 and shows 03 as its
			// score and Player Device 03 as its name.
			Assert.Equal(10, rows.Length);
			Assert.Equal(-465f, rows[3].transform.localPosition.y);
			Assert.Equal("03", rows[3].ScoreText.text);
			Assert.Equal("Player Device 03", rows[3].NameText.text);
		}
	}
}
