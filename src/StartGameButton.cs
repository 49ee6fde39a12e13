/*
 * A menu button that shows a level's stored time and loads that level when clicked.
 */
namespace Oblerio
{
	using UnityEngine;
	using UnityEngine.UI;

	public class StartGameButton : MenuButton
	{
		public string Level;
		public GameDiscovery.OpenGame GameInfo;

		protected override void OnStart()
		{
			SetText("Time", LevelTime.GetLevelTimeString(Level));
		}

		private void OnDestroy()
		{

		}
		
		protected override void OnClick()
		{
			// Disabling on the first click ignores any repeat. Inside a pause menu, Toggle(true)
			// flips the pause state and game time without touching cameras or menu visibility.
			if (!enabled) return;
			enabled = false;

			var pauseMenu = GetComponentInParent<PauseMenu>();
			if (pauseMenu != null)
				pauseMenu.Toggle(true);

			AnalyticsApi.LogEvent(gameObject.name, "level.load", "name", Level); 

			Application.LoadLevel(Level);
		}
	}
}
