/*
 * Sets up a remote player's weapons. It instantiates the weapons prefab under this object and
 * links each weapon to this manager. It registers each weapon's network handlers and indexes the
 * weapon by GameObject name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	public class WeaponManagerRemote : WeaponManager
	{
		public Dictionary<string, BaseWeapon> Weapons;

		void Awake()
		{
			this.net = this.GetComponent<NetworkObject>();

			GameObject weaponsInstance = GameObject.Instantiate(this.WeaponsPrefab);
			weaponsInstance.transform.SetParent(this.transform, false);

			this.Weapons = new Dictionary<string, BaseWeapon>();
			BaseWeapon[] weapons = this.GetComponentsInChildren<BaseWeapon>();
			foreach (BaseWeapon weapon in weapons)
			{
				weapon.Manager = this;
				weapon.ListenRemoteEvents(this.net);
				// Dictionary.Add throws on a duplicate key, so weapon objects need distinct names.
				this.Weapons.Add(weapon.gameObject.name, weapon);
			}
		}
	}
}
