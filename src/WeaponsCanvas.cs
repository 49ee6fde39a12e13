/*
 * Briefly shows the weapon icons, colouring the current weapon's icon ActiveColor and the rest
 * InactiveColor, then hides them after ShowTimeout seconds. Icons and the gamepad icon appear when
 * the scene starts with ammo or whenever ammo increases. A weapon switch shows the icons without
 * the gamepad icon. Each new display stops the previous one, which restarts the timeout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class WeaponsCanvas : MonoBehaviour
	{
		public float ShowTimeout = 1.0f;
		public Color ActiveColor;
		public Color InactiveColor;
		public WeaponManagerLocal Weapons;
		public GameObject GamepadIcon;
		public Image[] Icons;
		WaitForSeconds show_wait;
		Coroutine show_coroutine;
		int current_weapon_index;

		IEnumerator Start()
		{
			this.show_wait = new WaitForSeconds(this.ShowTimeout);

			this.Weapons.WeaponChanged += this.WeaponChanged;
			this.Weapons.OnAmmoCountChanged += this.AmmoCountChanged;

			yield return null;

			if (this.Weapons.AmmoCount > 0)
			{
				this.show_coroutine = StartCoroutine(this.show_icons(true));
			}
			else
			{
				this.hide_icons();
			}
		}

		private void AmmoCountChanged(WeaponManagerLocal weapons, int dif)
		{
			// Only increases show the icons. Consumption reports zero or a negative change and
			// leaves them as they are.
			if (dif > 0)
			{
				if (this.show_coroutine != null)
				{
					this.StopCoroutine(this.show_coroutine);
				}

				this.show_coroutine = StartCoroutine(this.show_icons(true));
			}
		}

		void WeaponChanged(WeaponManager weapons, BaseWeapon weapon, int index)
		{
			if (this.show_coroutine != null)
			{
				StopCoroutine(this.show_coroutine);
			}

			this.current_weapon_index = index;
			this.show_coroutine = StartCoroutine(this.show_icons(false));
		}

		IEnumerator show_icons (bool show_gamepad)
		{
			for (int i = 0; i < this.Icons.Length; i++)
			{
				Image img = this.Icons[i];
				img.color = i == this.current_weapon_index ? this.ActiveColor : this.InactiveColor;
				img.enabled = true;
			}

			// Passing false leaves the gamepad icon as it was, so an icon already visible stays
			// until hide_icons runs.
			if (show_gamepad)
			{
				this.GamepadIcon.SetActive(true);
			}

			yield return this.show_wait;
			this.hide_icons();
		}

		void hide_icons ()
		{
			foreach(Image img in this.Icons)
			{
				img.enabled = false;
			}

			this.GamepadIcon.SetActive(false);
		}
	}
}
