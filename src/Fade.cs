/*
 * Tints the screen toward Color by Level, from 0 (no tint, shader skipped) to 1. With AutoFadein
 * the effect starts fully tinted and fades in. The static FadeOut starts a fade-out on the first
 * Fade found in the scene and reports whether one existed.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
	[ExecuteInEditMode]
	public class Fade : MonoBehaviour 
	{
		public Shader Shader;
		public Color Color = Color.black;
		[Range(0.0f, 1.0f)]
		public float Level = 0f;
		public bool AutoFadein = true;
		public float AutoFadeinSpeed = 1f;
		public FadeCanvas[] Canvases = new FadeCanvas[0];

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

			if (AutoFadein)
			{
				Level = 1f;
				StartCoroutine(FadeIn(AutoFadeinSpeed));
			}
		}

		public IEnumerator FadeIn(float speed)
		{
			// Level moves by speed per second of scaled time, so speed 0.5 takes two seconds, and
			// the fade stalls while Time.timeScale is 0.
			while (Level > 0f)
			{
				Level -= speed * Time.deltaTime;
				yield return null;
			}
			// The last step overshoots below zero; setting exactly 0 lets the render path's zero
			// check skip the shader.
			Level = 0f;
		}

		public IEnumerator FadeOut(float speed)
		{
			while (Level < 1f)
			{
				Level += speed * Time.deltaTime;
				yield return null;
			}
			Level = 1f;
		}

		// Called by camera to apply image effect
		void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture)
		{
			if (Level == 0f)
			{
				Graphics.Blit (sourceTexture, destTexture);
				return;
			}

			if (material == null && Shader != null)
			{
				material = new Material(Shader);
				material.hideFlags = HideFlags.HideAndDontSave;	
			}
			
			if (material != null)
			{
				material.SetColor("_Color", Color);
				material.SetFloat("_Level", Level);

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

		public static bool FadeOut()
		{
			var fade = FindObjectOfType<Fade>();
			if (fade != null)
			{
				fade.StartCoroutine(fade.FadeOut(fade.AutoFadeinSpeed));
				return true;
			}
			return false;
		}
	}
}
