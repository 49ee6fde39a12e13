/*
 * Exercises the gaze-driven main menu: the MainMenu scene spawns the camera rig, buttons stand in
 * front of it, and turning the rig's Direction decides which button has focus. Focus is read back
 * through the button image colour. A Return tap presses the focused button, or with no focus it is
 * only logged.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class MenuTests : WorldTest
	{
		static readonly Color grey = Color.grey, white = Color.white;

		/// <summary>
		/// The main menu: MainMenuCameraSpawn makes the gaze camera rig (AlignMenuCamera with a
		/// MenuCameraSpawn child whose camera looks along +z from the origin), then the scene's own objects.
		/// </summary>
		static AlignMenuCamera Menu(System.Action scene, float speed = 1f)
		{
			// Set by the OnSpawn callback when MainMenuCameraSpawn instantiates the rig. That has
			// to happen during LoadScene, or the returned value is null.
			AlignMenuCamera align = null;
			Host.RegisterScene("MainMenu", () =>
			{
				var camera = Host.Prefab("Camera", typeof(StandardPlayerCamera));
				var rig = camera.GetComponent<StandardPlayerCamera>();
				rig.Position = Arena.Child(camera, "Position", Vector3.zero).transform;
				rig.Direction = Arena.Child(rig.Position.gameObject, "Direction", Vector3.zero, typeof(Camera)).transform;
				rig.Aim = Arena.Child(rig.Direction.gameObject, "Aim", new Vector3(0f, 0f, 100f)).transform;
				var root = Host.Prefab("MainMenuCamera", typeof(AlignMenuCamera));
				root.GetComponent<AlignMenuCamera>().Speed = speed;
				var spawn = Arena.Child(root, "MenuCameraSpawn", Vector3.zero, typeof(MenuCameraSpawn)).GetComponent<MenuCameraSpawn>();
				spawn.Type = CameraSpawn.CameraType.Standart;
				spawn.StandartPrefab = camera;
				Build.Add<MainMenuCameraSpawn>("MainMenuCameraSpawn", s => s.Prefab = root).OnSpawn(go => align = go.GetComponent<AlignMenuCamera>());
				Build.Add<HideMenuCameraAim>("HideMenuCameraAim");
				scene();
			});
			Host.LoadScene("MainMenu");
			return align;
		}

		static T Button<T>(string name, Vector3 position, System.Action<T> setup = null) where T : MenuButton
		{
			return Build.Add<T>(name, b => { b.transform.position = position; if (setup != null) setup(b); }, typeof(Image), typeof(BoxCollider));
		}

		/// <summary>
		/// Compares only the red channel, within 0.05. Grey has red 0.5 and white has red 1, so red
		/// alone tells the two states apart.
		/// </summary>
		static void Near(Color expected, Color actual) { Assert.True(Mathf.Abs(expected.r - actual.r) < 0.05f, "expected " + expected + " but was " + actual); }

		[Fact]
		public void The_button_in_view_shows_its_level_time_gets_focus_draws_the_camera_and_Click_loads_its_level()
		{
			// 75 s is 1 minute 15 seconds, which the button is expected to show as 1:15.
			LevelTime.SetLevelTime("Tutor2-07", 75f);
			StartGameButton start = null;
			Host.RegisterScene("Tutor2-07", () => { });
			var align = Menu(() => start = Button<StartGameButton>("Start", new Vector3(0f, 0f, 5f), b =>
			{
				b.Level = "Tutor2-07";
				Arena.Child(b.gameObject, "Time", Vector3.zero, typeof(Text));
			}));

			Host.Run(1f);
			Assert.Equal("1:15", start.transform.Find("Time").GetComponent<Text>().text);
			Near(white, start.GetComponent<Image>().color);
			// With focus, the button is drawn 0.5 toward the camera, from z 5 to 4.5. The camera
			// also pulls back behind z −0.1, and HideMenuCameraAim has hidden Aim.
			Assert.Equal(4.5f, start.transform.position.z, 1);
			Assert.True(align.CameraPosition.position.z < -0.1f, "camera at " + align.CameraPosition.position);
			Assert.False(align.CameraDirection.Find("Aim").gameObject.activeSelf);

			// Tap acts at once: the level is loaded without a further step.
			Host.Tap(KeyCode.Return);
			Assert.Equal("Tutor2-07", Application.loadedLevelName);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Focus_moves_with_the_gaze_between_buttons_and_to_nothing_and_Click_presses_only_the_focused_one()
		{
			MenuButton first = null;
			SwitchMenuButton second = null;
			GameObject main = new GameObject("Main"), options = new GameObject("Options");
			options.SetActive(false);
			var align = Menu(() =>
			{
				first = Button<MenuButton>("First", new Vector3(0f, 0f, 5f));
				second = Button<SwitchMenuButton>("Second", new Vector3(5f, 0f, 5f), b => { b.CloseMenu = main; b.OpenMenu = options; });
			}, 0f);
			Host.Run(1f);
			Near(white, first.GetComponent<Image>().color);

			// A 45° turn about y points the gaze from the origin straight at Second at (5, 0, 5).
			// First loses focus and stays at z 5.
			align.CameraDirection.rotation = Quaternion.Euler(0f, 45f, 0f);
			Host.Run(1f);
			Near(grey, first.GetComponent<Image>().color);
			Assert.Equal(5f, first.transform.position.z, 1);
			Near(white, second.GetComponent<Image>().color);

			// −90° about x points the gaze straight up at no button, so Return only logs the null
			// focus and Main stays open.
			align.CameraDirection.rotation = Quaternion.Euler(-90f, 0f, 0f);
			Host.Run(1f);
			Near(grey, second.GetComponent<Image>().color);
			Host.Tap(KeyCode.Return);
			Assert.True(main.activeSelf);
			Assert.Contains("[AlignMenuCamera] active_button == null", Host.Log);

			align.CameraDirection.rotation = Quaternion.Euler(0f, 45f, 0f);
			// 0.2 s is enough for Second to regain focus, so Return then closes Main and opens
			// Options.
			Host.Run(0.2f);
			Host.Tap(KeyCode.Return);
			Assert.False(main.activeSelf);
			Assert.True(options.activeSelf);
		}
	}
}
