/*
 * These tests drive the arena player's weapons with F to shoot and Q to switch. They cover ammo
 * use per weapon, bullet traces, pushes and damage on the target, weapon icons, and the empty-gun
 * click and hidden aim. Played checks Host.Log for an audio play line, so a sound counts as played
 * if it appeared at any time during the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class WeaponTests : WorldTest
	{
		/// <summary>
		/// This matches by prefix, so any log line starting with the clip name counts, not just the
		/// latest one.
		/// </summary>
		static bool Played(string clip) { return Host.Log.Any(l => l.StartsWith("[Audio] play " + clip)); }

		[Fact]
		public void Shoot_fires_each_weapon_at_the_aim_SwitchWeapon_cycles_them_and_an_empty_gun_clicks_and_hides_the_aim()
		{
			Rigidbody box = null;
			Canvas hint = null;
			WeaponsCanvas icons = null;
			var player = Arena.Load(p =>
			{
				box = Build.Add<Rigidbody>("Box", b => { b.transform.position = new Vector3(0f, 2f, 8f); b.transform.localScale = new Vector3(2f, 4f, 2f); },
					typeof(BoxCollider), typeof(PhysicsBox), typeof(EnergyCore));
				hint = Build.Add<ShootHint>("ShootHint", null, typeof(Canvas)).GetComponent<Canvas>();
				icons = Build.Add<WeaponsCanvas>("WeaponsCanvas", w =>
				{
					w.Weapons = p.Shoot;
					w.GamepadIcon = new GameObject("GamepadIcon");
					w.Icons = new[] { Build.Image("Rifle"), Build.Image("Heavy"), Build.Image("Shotgun") };
					w.ActiveColor = Color.red;
				});
			});
			var shoot = player.Shoot;
			var rifle = (AssaultRifle)shoot.CurrentWeapon;
			Host.Run(0.5f);

			Host.Tap(KeyCode.F);
			// One rifle shot uses one round. The heavy rifle and the shotgun use five each below:
			// 99 to 94 to 89.
			Assert.Equal(99, shoot.AmmoCount);
			Assert.True(Played("rifle-shot") && rifle.BulletTrace.enabled);
			Build.Near(shoot.BulletSpawnPosition.position, rifle.BulletTrace.GetPosition(0));
			// The box is 2 deep and centred at z 8, so the trace ends on its near face at z 7.
			Assert.Equal(7f, rifle.BulletTrace.GetPosition(1).z, 3);
			Assert.NotNull(GameObject.Find("Hit(Clone)"));
			Host.Run(0.5f);
			Assert.False(rifle.BulletTrace.enabled);
			Assert.True(box.transform.position.z > 8.5f, "pushed to " + box.transform.position);
			Assert.NotNull(box.GetComponent<EnergyCore>());

			Host.Tap(KeyCode.Q);
			Assert.IsType<HeavyRifle>(shoot.CurrentWeapon);
			Assert.False(rifle.gameObject.activeSelf);
			Assert.Equal(Color.red, icons.Icons[1].color);
			Host.Tap(KeyCode.F);
			Assert.Equal(94, shoot.AmmoCount);
			Host.Tap(KeyCode.Q);
			Host.Tap(KeyCode.F);
			Assert.Equal(89, shoot.AmmoCount);
			Assert.True(((Shootgun)shoot.CurrentWeapon).BulletTraces.All(t => t.enabled));
			Host.Tap(KeyCode.Q);
			Assert.Same(rifle, shoot.CurrentWeapon);

			// With one round left, the shot fires and hides the aim and hint without a click. The
			// next shot clicks and ammo stays at 0.
			shoot.SetAmmo(1);
			Host.Run(0.5f);
			Host.Tap(KeyCode.F);
			Assert.False(player.Camera.Aim.gameObject.activeSelf || hint.enabled);
			Assert.False(Played("empty-click"));
			Host.Run(0.5f);
			Host.Tap(KeyCode.F);
			Assert.True(Played("empty-click"));
			Assert.Equal(0, shoot.AmmoCount);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HeavyRifle_with_too_little_ammo_fires_what_is_left_as_its_damage_then_clicks_empty()
		{
			PlayerHealth dummy = null;
			var player = Arena.Load(p => dummy = Build.Add<PlayerHealth>("Dummy", d => { d.transform.position = new Vector3(0f, 2f, 8f); d.transform.localScale = new Vector3(2f, 4f, 2f); }, typeof(Rigidbody), typeof(BoxCollider)));
			var heavy = player.Shoot.Weapons.OfType<HeavyRifle>().Single();
			// The heavy rifle gets only 3 rounds. The shot spends all of them, leaving the dummy's
			// health at 7, and the later empty click neither fires a trace nor lowers it.
			player.Shoot.SetAmmo(3);
			Host.Tap(KeyCode.Q);
			Host.Run(0.6f);

			Host.Tap(KeyCode.F);
			Assert.Equal(0, player.Shoot.AmmoCount);
			Assert.Equal(7, dummy.HealthAmount);
			Assert.True(Played("heavy-shot") && heavy.BulletTrace.enabled);
			Host.Run(0.6f);
			Host.Tap(KeyCode.F);
			Assert.True(Played("empty-click"));
			Assert.False(heavy.BulletTrace.enabled);
			Assert.Equal(7, dummy.HealthAmount);
		}
	}
}
