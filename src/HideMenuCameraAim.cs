/*
 * Waits for the main menu camera, then for the PlayerCamera spawned inside it, and hides that
 * camera's Aim object.
 */
namespace Oblerio
{
	using UnityEngine;

	public class HideMenuCameraAim : MonoBehaviour
	{
		private void Start()
		{
			FindObjectOfType<MainMenuCameraSpawn>().OnSpawn(OnMainMenuCameraSpawned);
		}

		private void OnMainMenuCameraSpawned(GameObject obj)
		{
			obj.GetComponentInChildren<MenuCameraSpawn>().OnSpawn(OnMenuCameraSpawned);
		}

		private void OnMenuCameraSpawned(PlayerCamera cam)
		{
			cam.Aim.gameObject.SetActive(false);
		}
	}
}
