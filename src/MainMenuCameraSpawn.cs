/*
 * Instantiates Prefab in Awake and hands the instance to Spawned for OnSpawn subscribers.
 */
namespace Oblerio
{
	using UnityEngine;

	public class MainMenuCameraSpawn : PrefabSpawner<GameObject>
	{
		public GameObject Prefab;

		private void Awake()
		{
			Debug.Log("MainMenuCameraSpawn");

			var go = Instantiate(Prefab);
			Spawned(go);
		}
	}
}
