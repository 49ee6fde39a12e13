/*
 * Camera image effect that blits each frame through a material built from Shader, passing Contrast
 * and Brightness to it. Without a shader the frame is copied unchanged.
 */
using UnityEngine;

namespace Oblerio
{
	[ExecuteInEditMode]
	public class ContrastAndBrightnes : MonoBehaviour 
	{
		public float Contrast = 1;
		public float Brightness = 1;
		public Shader Shader;

		Material material;

		// Called when start
		void Start ()
		{
			// Disable the image effect if the shader can't
			// run on the users graphics card
			if (!SystemInfo.supportsImageEffects) 
			{
				enabled = false;
				return;
			}
		}

		// Called by camera to apply image effect
		void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture)
		{
			// The material is made on first render, hidden and kept out of the scene. It is
			// destroyed on disable, so it is rebuilt after each re-enable.
			if (material == null && Shader != null)
			{
				material = new Material(Shader);
				material.hideFlags = HideFlags.HideAndDontSave;	
			}

			if (material != null)
			{
				material.SetFloat("_Contrast", Contrast);
				material.SetFloat("_Brightness", Brightness);

				Graphics.Blit (sourceTexture, destTexture, material);
			}
			else
			{ 
				Graphics.Blit (sourceTexture, destTexture);
			}
		}

		// Called when the effect is disabled
		void OnDisable ()
		{
			if (material != null) 
			{
				DestroyImmediate(material);
			}
		}
	}
}
