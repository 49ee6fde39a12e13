// A plain stand-in written for this project for ImageEffectBase from Unity's Standard Assets:
// the base of camera image effects, which owns one material made from its shader.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent(typeof(Camera))]
	public abstract class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;

		[System.NonSerialized] private Material m_Material;

		/// <summary>Turns the effect off where image effects are not supported.</summary>
		protected virtual void Start()
		{
			if (!SystemInfo.supportsImageEffects)
			{
				enabled = false;
				return;
			}
		}

		/// <summary>Made from shader on first use, and kept until the effect is disabled.</summary>
		protected Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material(shader);
					m_Material.hideFlags = HideFlags.HideAndDontSave;
				}
				return m_Material;
			}
		}

		protected virtual void OnDisable()
		{
			if (m_Material != null)
			{
				DestroyImmediate(m_Material);
				m_Material = null;
			}
		}
	}
}
