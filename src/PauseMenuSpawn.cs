/*
 * Instantiates the pause menu prefab, then removes this spawner object.
 */
namespace Oblerio
{
	using UnityEngine;

	public class PauseMenuSpawn : MonoBehaviour
	{
		public GameObject Prefab;

		private void Awake()
		{
			Debug.Log("PauseMenuSpawn");

			Instantiate(Prefab);
			Destroy(gameObject);
		}
	}
}
