/*
 * Awake instantiates one camera prefab chosen by Type at the spawner's position and rotation,
 * under the spawner's parent. It then passes the camera to Spawned and starts the subclass's
 * OnSpawned coroutine. The game variant waits for a Player and hands it the camera, while the menu
 * variant feeds the camera's position and direction to an AlignMenuCamera above it.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.VR;

namespace Oblerio
{
	public class GameCameraSpawn : CameraSpawn
	{
		protected override IEnumerator OnSpawned(PlayerCamera camera)
		{
			Player player = GameObject.FindObjectOfType<Player>();
			// Polls once per frame, since the Player may be created after this Awake runs.
			while (player == null)
			{
				yield return null;
				player = GameObject.FindObjectOfType<Player>();
			}
			
			player.Camera = camera;
		}
	}
	
	public class MenuCameraSpawn : CameraSpawn
	{
		protected override IEnumerator OnSpawned(PlayerCamera camera)
		{
			AlignMenuCamera align = GetComponentInParent<AlignMenuCamera>();
			
			align.CameraPosition = camera.Position;
			align.CameraDirection = camera.Direction;
			
			yield return null;
		}
	}

public abstract class CameraSpawn : PrefabSpawner<PlayerCamera>
{
	public CameraType Type;
	
	public GameObject StandartPrefab;
	public GameObject FibrumPrefab;
	public GameObject GearVrPrefab;

	protected virtual IEnumerator OnSpawned(PlayerCamera camera)
	{
		yield return null;
	}

	void Awake()
	{
		Debug.Log("GameCameraSpawn");
		
		GameObject prefab = null;
		
		switch (Type)
		{
			case CameraType.Auto:
			{
				// Auto uses GearVrPrefab when a VR device is present, otherwise FibrumPrefab.
				if (VRDevice.isPresent)
				{
					prefab = GearVrPrefab;
				}
				else
				{
					prefab = FibrumPrefab;
				}
			} break;
			
			case CameraType.Standart:
			{
				prefab = StandartPrefab;
			} break;
			
			case CameraType.Fibrum:
			{
				prefab = FibrumPrefab;
			} break;
			
			case CameraType.GearVR:
			{
				prefab = GearVrPrefab;
			} break;
		}
		
		GameObject go = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
		
		// A spawner with no parent leaves the new camera at scene root.
		if (transform.parent != null)
		{
			go.transform.SetParent(transform.parent);
		}
		
		PlayerCamera newCamera = go.GetComponent<PlayerCamera>();
		
		Spawned(newCamera);
		StartCoroutine(OnSpawned(newCamera));
	}
	
	public enum CameraType
	{
		Auto,
		Standart,
		Fibrum,
		GearVR,
	}
}
}
