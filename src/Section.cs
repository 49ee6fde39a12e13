/*
 * Shows and hides parts of a level based on which trigger volumes the player is inside. A section
 * is active while the player is within one of its trigger colliders. The static AllActive and
 * AllVisible lists are shared by every section. Each activation change recomputes visibility as
 * the union of the Sections lists of all active sections, which switches renderers, canvases and
 * members. ActiveStateChanged fires after every activate or deactivate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Oblerio
{
	public class Section : MonoBehaviour
	{
		public bool AutoUpdateNearSesions = false;
		public Renderer[] Renderers;
		public Section[] Sections;
		public SectionMember[] Members;
		public Canvas[] Canvases;

		[HideInInspector]
		public bool Active = false;
		[HideInInspector]
		public bool Visible = false;
		
		public static Dictionary<int, Section> Index = new Dictionary<int, Section>();
		public static List<Section> AllActive = new List<Section>();
		public static List<Section> AllVisible = new List<Section>();
		
		/// <summary>
		/// Вызывается при изменении состояния секции (актив/неактив)
		/// </summary>
		public event Action<Section> ActiveStateChanged;  

		// How many of this section's triggers the player is inside.
		int player_triggers;
		
		/// <summary>
		/// Polls every 0.1 s until an object tagged Player exists, then sets the starting state
		/// from bounds overlap instead of waiting for a trigger event.
		/// </summary>
		IEnumerator Start()
		{
			GameObject player = null;

			while (player == null)
			{
				yield return new WaitForSeconds(0.1f);
				player = GameObject.FindGameObjectWithTag("Player");
			}

			Bounds player_bounds = player.GetComponent<Collider>().bounds;
			Collider[] colliders = GetComponents<Collider>();
			bool intersects = false;

			List<Section> sections = new List<Section>(Sections);
			// Puts this section into its own list, so an active section always makes itself
			// visible.
			if (!sections.Contains(this)) sections.Add(this);
			Sections = sections.ToArray();

			foreach (Collider collider in colliders)
				intersects = (intersects || collider.bounds.Intersects(player_bounds));

			// Sections away from the player hide at once, while the section under the player
			// activates only after a further 0.1 s.
			if (!intersects) { deactivate(); SetVisible(false); }

			yield return new WaitForSeconds(0.1f);

			if (intersects) { activate(); }
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag("Player")) { player_triggers++; activate(); }
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.CompareTag("Player") && --player_triggers <= 0) { player_triggers = 0; deactivate(); }
		}

		// активация секции
		private void activate()
		{
			Active = true;

			// The Contains check keeps AllActive free of duplicates when enter events repeat.
			if (!AllActive.Contains(this))
				AllActive.Add(this);

			update_visibility();

			if (ActiveStateChanged != null)
				ActiveStateChanged(this);
		}

		// деактивация секции
		private void deactivate()
		{
			Active = false;

			if (AllActive.Contains(this))
				AllActive.Remove(this);

			update_visibility();

			if (ActiveStateChanged != null)
				ActiveStateChanged(this);
		}

		/// <summary>
		/// For example, A is active with Sections {A,B} and the player walks into C, whose Sections
		/// are {C,B}. Entering C makes AllActive {A,C} and shows C. Leaving A makes AllActive {C},
		/// so A is hidden and B stays visible.
		/// </summary>
		private void update_visibility()
		{
			var new_visible = new List<Section>();
			var all_visible = AllVisible.ToArray();
			
			foreach (Section section in AllActive)
				new_visible.AddRange(section.Sections);

			// Iterates a copy, because SetVisible(false) removes entries from AllVisible during
			// the loop.
			foreach (Section section in all_visible)
				if (!new_visible.Contains(section))
					section.SetVisible(false);

			foreach (Section section in new_visible)
				if (section != null && !section.Visible)
					section.SetVisible(true);
		}

		// устанавливает видимость текущей секции
		public void SetVisible(bool visible)
		{
			if (visible)
			{
				if (!AllVisible.Contains(this)) AllVisible.Add(this);
			}
			else
			{
				if (AllVisible.Contains(this)) AllVisible.Remove(this);				
			}

			Visible = visible;

			foreach (Renderer renderer in Renderers)
				if (renderer != null && renderer.gameObject != null)
					renderer.enabled = visible;

			foreach (Canvas canvas in Canvases)
				if (canvas != null)
					canvas.gameObject.SetActive(visible);

			foreach (SectionMember member in Members)
				if (member != null && member.gameObject != null)
				{
					if (visible)
						member.Active();
					else
						member.Deactive();
				}
		}
	}
}
