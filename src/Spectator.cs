/*
 * Lays out the viewports of a list of player cameras. One camera fills the screen, two or three
 * split it into equal vertical strips, and four form a 2×2 grid. The handlers add or remove the
 * camera under a connecting or disconnecting network object and redo the layout. The object
 * destroys its own GameObject in Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	public class Spectator : MonoBehaviour
	{
		List<Camera> cams = new List<Camera>();
		public LocalPlayerHead LocalPlayer;

		void Start()
		{
			GameObject.Destroy(this.gameObject);
		}

		void HandleOnPlayerConnected(NetworkObject net)
		{
			Camera cam = net.GetComponentInChildren<Camera>();
			// The Contains check keeps a repeated connection from adding the same camera twice.
			if (!cams.Contains(cam))
				cams.Add(cam);

			this.UpdateLayout();
		}

		void HandleOnPlayerDisconnected(NetworkObject net)
		{
			Camera cam = net.GetComponentInChildren<Camera>();
			if (cams.Contains(cam))
				cams.Remove(cam);

			this.UpdateLayout();
		}

		void UpdateLayout()
		{
			// With zero cameras or more than four, no rect is changed.
			switch (this.cams.Count)
			{
				case 1:
					cams[0].rect = new Rect(0, 0, 1, 1);
					break;
				case 2:
					cams[0].rect = new Rect(0, 0, 0.5f, 1);
					cams[1].rect = new Rect(0.5f, 0, 0.5f, 1);
					break;
				case 3:
					cams[0].rect = new Rect(0, 0, 1 / 3f, 1);
					cams[1].rect = new Rect(1 / 3f, 0, 1 / 3f, 1);
					cams[2].rect = new Rect(2 / 3f, 0, 1 / 3f, 1);
					break;
				case 4:
					// Viewport y grows upward, so cameras 0 and 1 take the bottom row and cameras
					// 2 and 3 the top.
					cams[0].rect = new Rect(0, 0, 0.5f, 0.5f);
					cams[1].rect = new Rect(0.5f, 0, 0.5f, 0.5f);
					cams[2].rect = new Rect(0, 0.5f, 0.5f, 0.5f);
					cams[3].rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
					break;
			}
		}
	}
}
