/*
 * Keeps a single GamepadsApi instance alive by destroying the GameObject of any later copy, and
 * caches the ServerApi on the same GameObject.
 */
using UnityEngine;
using SimpleJSON;

namespace Oblerio
{
	public class GamepadsApi : MonoBehaviour 
	{
		static GamepadsApi Instance;

		ServerApi api;

		void Awake()
		{
			if (Instance != null)
			{
				Destroy(this.gameObject);
				return;
			}

			Instance = this;

			api = GetComponent<ServerApi>();
		}

		public static void UploadMapping()
		{
			
		}
	}

	public class RaitingsApi : MonoBehaviour 
	{
		void Start()
		{
		}
	}
}
