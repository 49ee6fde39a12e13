/*
 * Bloom in four passes of one material: a threshold pass into a quarter-size texture, two blur
 * passes between two temporaries, then a composite over the source with the blurred result as
 * _Bloom.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Oblerio
{
	[ExecuteInEditMode]
	public class MobileBloom : ImageEffectBase
	{
		public float Intensity = 0.5f;

		void OnRenderImage (RenderTexture source, RenderTexture destination) 
		{
			// E.g. a 1920x1080 source gives 480x270 temporaries, both released at the end of the
			// frame.
			RenderTexture temp = RenderTexture.GetTemporary(source.width/4, source.height/4);
			RenderTexture temp2 = RenderTexture.GetTemporary(source.width/4, source.height/4);

			// Inverted: an Intensity of 0.8 sends 0.2 to the shader.
			material.SetFloat("_Intensity", 1f - Intensity);

			// Render a threshold pass
			Graphics.Blit(source, temp, material, 0);

			// Render two gaussian blur passes
			Graphics.Blit(temp, temp2, material, 1);
			Graphics.Blit(temp2, temp, material, 2);

			// Apply the results juiced up a bit on top of the source buffer
			material.SetTexture("_Bloom", temp); // Luminance
			Graphics.Blit(source, destination, material, 3);

			RenderTexture.ReleaseTemporary(temp);
			RenderTexture.ReleaseTemporary(temp2);
		}
	}
}
