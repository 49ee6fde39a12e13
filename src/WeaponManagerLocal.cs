/*
 * Owns the local player's weapons and ammo. Awake instantiates the weapons prefab under this
 * object and gathers every BaseWeapon below it. It links each one to this manager and the Player
 * and leaves only the first active. Each frame the switch action cycles weapons, and the current
 * weapon receives the shoot action. ConsumeAmmo, AddAmmo and SetAmmo each raise OnAmmoCountChanged
 * with the signed change. The same event toggles the camera's aim object with the ammo count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	public class WeaponManagerLocal : WeaponManager
	{
		[HideInInspector]
		public Player player;
		[HideInInspector]
		public List<BaseWeapon> Weapons;
		[HideInInspector]
		public BaseWeapon CurrentWeapon;
		public PlayerInputAction ShootAction;
		public PlayerInputAction SwitchAction;
		int current_weapon;
		int ammo_count = 100;

		public event Action<WeaponManager, BaseWeapon, int> WeaponChanged;
		public event Action<WeaponManagerLocal, int> OnAmmoCountChanged;

		void Awake()
		{
			this.player = this.GetComponent<Player>();

			GameObject weaponsInstance = GameObject.Instantiate(this.WeaponsPrefab);
			weaponsInstance.transform.SetParent(this.transform, false);

			this.Weapons = new List<BaseWeapon>(this.GetComponentsInChildren<BaseWeapon>());
			// The prefab must contain at least one BaseWeapon, since index 0 is read here.
			this.CurrentWeapon = this.Weapons[this.current_weapon];
			foreach(BaseWeapon weapon in this.Weapons)
			{
				weapon.Manager = this;
				weapon.Player = this.player;
				weapon.gameObject.SetActive(false);
			}
			this.CurrentWeapon.gameObject.SetActive(true);
		}

		IEnumerator Start()
		{
			this.ShootAction = PlayerInput.GetAction("Shoot");
			this.SwitchAction = PlayerInput.GetAction("SwitchWeapon");
			this.net = this.GetComponent<NetworkObject>();

			// wait until other components init
			yield return null;
			this.init_aim();
		}

		void Update()
		{
			if (this.SwitchAction.WasPressed)
			{
				NextWeapon();
			}

			this.CurrentWeapon.OnUpdate(this.ShootAction);
		}

		void NextWeapon()
		{
			this.CurrentWeapon.gameObject.SetActive(false);
			this.current_weapon++;
			// The index wraps after the last weapon: with three weapons it goes 0, 1, 2, 0.
			if (this.current_weapon == this.Weapons.Count)
			{
				this.current_weapon = 0;
			}

			this.CurrentWeapon = this.Weapons[this.current_weapon];
			this.CurrentWeapon.gameObject.SetActive(true);

			if (this.WeaponChanged != null)
			{
				this.WeaponChanged(this, this.Weapons[this.current_weapon], this.current_weapon);
			}
		}

		public void Stop()
		{
			// Disabling the component stops Update, so switching and shooting stop until it is
			// enabled again.
			this.enabled = false;
		}

		public int AmmoCount
		{
			get
			{
				return this.ammo_count;
			}
		}

		public override int ConsumeAmmo(int count)
		{
			int consumed = 0;
			// Partial requests are granted. With 3 ammo and a request for 8, 3 are consumed and
			// ammo drops to 0. Listeners get -3, or 0 when ammo was already empty.
			if (this.ammo_count >= count)
			{
				this.ammo_count -= count;
				consumed = count;
			}
			else
			{
				consumed = this.ammo_count;
				this.ammo_count = 0;
			}

			if (this.OnAmmoCountChanged != null)
			{
				this.OnAmmoCountChanged.Invoke(this, -consumed);
			}

			return consumed;
		}

		public void AddAmmo(int count)
		{
			this.ammo_count += count;

			if (this.OnAmmoCountChanged != null)
			{
				this.OnAmmoCountChanged.Invoke(this, count);
			}
		}

		public void SetAmmo(int count)
		{
			// diff is signed: setting 30 while holding 50 reports -20.
			int diff = count - this.ammo_count;
			this.ammo_count = count;

			if (this.OnAmmoCountChanged != null)
			{
				this.OnAmmoCountChanged(this, diff);
			}
		}

		private void init_aim()
		{
			// Subscribes to the WeaponManagerLocal found in the scene, which is this object when
			// it is the only one. Calling the handler once makes the aim match the starting ammo.
			WeaponManagerLocal shoot = GameObject.FindObjectOfType<WeaponManagerLocal>();
			shoot.OnAmmoCountChanged += this.onAmmoCountChanged;
			this.onAmmoCountChanged(this, 0);
		}

		private void onAmmoCountChanged(WeaponManagerLocal shoot, int diff)
		{
			// The handler reads AmmoCount from the sender and ignores diff. It shows the aim while
			// ammo is positive and hides it at zero.
			if (shoot.AmmoCount > 0 && this.player.Camera.Aim.gameObject.activeSelf == false)
			{
				this.player.Camera.Aim.gameObject.SetActive(true);
			}

			if (shoot.AmmoCount == 0 && this.player.Camera.Aim.gameObject.activeSelf)
			{
				this.player.Camera.Aim.gameObject.SetActive(false);
			}
		}
	}
}
