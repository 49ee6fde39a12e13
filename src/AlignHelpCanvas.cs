/*
 * Eases this object toward a point five units left of the spawned menu camera's position, using
 * unscaled time; the camera is found through the spawner callback.
 */
namespace Oblerio
{
	using UnityEngine;

	public class AlignHelpCanvas : MonoBehaviour
	{
		private AlignMenuCamera camera;
		public float Speed = 1f;

		private void Start()
		{
			var spawner = FindObjectOfType<MainMenuCameraSpawn>();
			spawner.OnSpawn(spawner1_ready);
		}

		void spawner1_ready(GameObject spawn1)
	    {
			camera = spawn1.GetComponent<AlignMenuCamera>();
		}

		private void Update()
		{
			transform.position = Vector3.Lerp(transform.position, camera.CameraPosition.position + Vector3.left * 5, Time.unscaledDeltaTime * Speed);
		}
	}
}
