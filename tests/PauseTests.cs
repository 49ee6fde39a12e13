/*
 * Checks pausing in a level. PauseMenuSpawn instantiates a menu of the given PauseMenu type; the
 * menu holds an unpause button and its own menu camera spawner. Paused checks time scale, both
 * cameras, the button, AlignMenuCamera and the vignette alpha together, so each check covers one
 * whole state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class PauseTests : WorldTest
	{
		Image vignette;
		GameObject menu;

		/// <summary>A level with a vignette and PauseMenuSpawn making the menu of type T (a button and the menu camera's spawner under it).</summary>
		Player Load<T>() where T : PauseMenu
		{
			var prefab = Host.Prefab("PauseMenu", typeof(T), typeof(AlignMenuCamera));
			// UnpauseButton is the first child added to the prefab, which is why Paused reads
			// GetChild(0) as the button.
			Arena.Child(prefab, "UnpauseButton", new Vector3(0f, 0f, 5f), typeof(Image), typeof(BoxCollider), typeof(UnpauseMenuButton));
			var camera = Host.Prefab("MenuCamera", typeof(StandardPlayerCamera));
			var rig = camera.GetComponent<StandardPlayerCamera>();
			rig.Position = Arena.Child(camera, "Position", Vector3.zero).transform;
			rig.Direction = Arena.Child(rig.Position.gameObject, "Direction", Vector3.zero, typeof(Camera)).transform;
			var spawn = Arena.Child(prefab, "MenuCameraSpawn", Vector3.zero, typeof(MenuCameraSpawn)).GetComponent<MenuCameraSpawn>();
			spawn.Type = CameraSpawn.CameraType.Standart;
			spawn.StandartPrefab = camera;
			var player = Level.Load(Vector3.zero, () =>
			{
				vignette = Build.Add<FadeCanvas>("Vignette", v => v.GetComponent<Image>().color = Color.clear, typeof(Image)).GetComponent<Image>();
				Build.Add<Fade>("Fade", f => f.Canvases = new[] { vignette.GetComponent<FadeCanvas>() });
				Build.Add<PauseMenuSpawn>("PauseMenuSpawn", s => s.Prefab = prefab);
			});
			// menu is looked up only after the level has loaded, because PauseMenuSpawn creates it
			// during the load.
			menu = Object.FindObjectOfType<T>().gameObject;
			Host.Run(0.5f);
			return player;
		}

		void Paused(Player player, bool paused)
		{
			Assert.Equal(paused ? 0f : 1f, Time.timeScale);
			Assert.Equal(!paused, player.Camera.gameObject.activeSelf);
			Assert.Equal(paused, menu.transform.GetChild(0).gameObject.activeSelf);
			Assert.Equal(paused, menu.GetComponent<AlignMenuCamera>().enabled);
			Assert.Equal(paused ? 1f : 0f, vignette.color.a);
		}

		[Fact]
		public void Pause_stops_time_swaps_the_cameras_shows_the_menu_and_vignette_and_Pause_or_Back_undoes_it()
		{
			var player = Load<PauseMenu>();
			// Back while not paused changes nothing.
			Host.Tap(KeyCode.Backspace);
			Host.Run(0.5f);
			Paused(player, false);

			Host.Tap(KeyCode.P);
			Host.Run(1f);
			Paused(player, true);
			Assert.NotNull(menu.GetComponentInChildren<StandardPlayerCamera>());

			Host.Tap(KeyCode.P);
			Host.Run(1f);
			Paused(player, false);

			Host.Tap(KeyCode.P);
			Host.Run(1f);
			// Back resumes from a pause just as P does.
			Host.Tap(KeyCode.Backspace);
			Host.Run(1f);
			Paused(player, false);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MultiplayerPauseMenu_keeps_time_running_and_holds_the_gun_until_resumed()
		{
			var player = Load<MultiplayerPauseMenu>();
			// The multiplayer menu disables the gun and the player camera and shows the vignette,
			// but leaves timeScale at 1.
			Host.Tap(KeyCode.P);
			Host.Run(1f);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(player.Shoot.enabled || player.Camera.gameObject.activeSelf);
			Assert.Equal(1f, vignette.color.a);

			Host.Tap(KeyCode.P);
			Host.Run(1f);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(player.Shoot.enabled && player.Camera.gameObject.activeSelf);
			Assert.Equal(0f, vignette.color.a);
		}
	}
}
