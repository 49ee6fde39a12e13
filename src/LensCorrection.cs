/*
 * Distorts the frame with the base class's material, passing strengthX and strengthY as k and
 * kcube. It registers with LensCorrectionManager on Start so that a low frame rate can turn it
 * off.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Oblerio
{
	[ExecuteInEditMode]
	public class LensCorrection : ImageEffectBase 
	{
		public float strengthX = 0.05f;
		public float strengthY = 0.05f;

		protected override void Start()
		{
			base.Start();
			LensCorrectionManager.AddLens(this);
		}

		// Called by camera to apply image effect
		void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			material.SetFloat("k",      strengthX);
			material.SetFloat("kcube",  strengthY);
			Graphics.Blit(source, destination, material);
		}
	}
}
