/*
 * Ammo pickups and two ways to spawn them. A PickupSpawner subclass copies its ammo count onto
 * each spawned pickup. A separate component spawns one pickup at its own transform when the local
 * player's ammo reaches zero, or once after load. That component hooks the weapon's ammo event
 * when the player body spawns, tracks its single live pickup in SpawnedObject and clears it on
 * collection, so it never has more than one pickup out at a time.
 */
using System.Collections;
using UnityEngine;

namespace Oblerio
{
public class AmmoPickup : BasePickup
{
    public int AmmoCount = 30;
}

public class AmmoPickupSpawner : PickupSpawner
{
    public int AmmoCount = 30;

    protected override void OnSpawned(GameObject go)
    {
        AmmoPickup ammo = go.GetComponent<AmmoPickup>();
        ammo.AmmoCount = AmmoCount;
    }
}

public class AmmoPickupSpawnerOnEmpty : MonoBehaviour
{
    public bool SpawnOnLoad;
    public int AmmoCount = 30;
    public GameObject PickupPrefab;
    public GameObject SpawnedObject;

    private WeaponManagerLocal shoot;

    /// <summary>
    /// Start runs as a coroutine. After one second it spawns only if SpawnOnLoad is set and no
    /// pickup exists yet.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1);

        if (SpawnOnLoad && SpawnedObject == null)
        {
            spawn();
        }
    }

    private void OnEnable()
    {
        // Requires a PlayerBodySpawn in the scene and registers with the first one found.
        var spawn = FindObjectOfType<PlayerBodySpawn>();
        spawn.OnSpawn(PlayerBodySpawned);

        if (SpawnedObject != null)
        {
            SpawnedObject.gameObject.SetActive(true);
        }
    }

    private void PlayerBodySpawned(Player player)
    {
        shoot = player.Shoot;
        shoot.OnAmmoCountChanged += OnAmmoCountChanged;
    }

    private void OnDisable()
    {
        // Unsubscribing means a disabled spawner no longer reacts to ammo changes.
        if (shoot != null)
        {
            shoot.OnAmmoCountChanged -= OnAmmoCountChanged;
        }

        if (SpawnedObject != null)
        {
            SpawnedObject.gameObject.SetActive(false);
        }
    }

    void OnAmmoCountChanged(WeaponManagerLocal shoot, int diff)
    {
        // Only exactly zero ammo triggers a spawn, and only while no pickup from this spawner is
        // out.
        if (shoot.AmmoCount == 0 && SpawnedObject == null)
        {
            spawn();
        }
    }

    void OnPickuped(BasePickup pickup)
    {
        // Clearing this lets the next empty-ammo event spawn a new pickup.
        SpawnedObject = null;
    }

    void spawn()
    {
        var go = Instantiate(PickupPrefab);
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;

        SpawnedObject = go;

        AmmoPickup comp = go.GetComponent<AmmoPickup>();
        comp.AmmoCount = AmmoCount;
        comp.OnPickuped += OnPickuped;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 0.5f, 0.5f);
        Gizmos.DrawCube(transform.position, Vector3.one*2);
    }
}
}
