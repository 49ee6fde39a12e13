/*
 * Turns this object about the vertical axis to face the spawned player. Start registers for the
 * spawn callback and waits half a second before turning is allowed. Update then rotates toward the
 * player at up to Speed degrees per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
public class RotateScreenToPlayer : MonoBehaviour
{
    Transform player;
    bool active;

    public float Speed = 50f;

    IEnumerator Start()
    {
        var spawner = FindObjectOfType<PlayerSpawn>();
        spawner.OnSpawn(OnPlayerSpawned);

        yield return new WaitForSeconds(0.5f);
        active = true;
    }

    void OnPlayerSpawned(GameObject player)
    {
        this.player = player.transform;
    }

    void Update()
    {
        // Nothing happens until the delay has passed and a player has been spawned.
        if(!active || player == null) return;

        Vector3 cam_pos = transform.position;
        Vector3 player_pos = player.position;
        // Heights are zeroed, so only yaw changes and the view never tilts toward a player above
        // or below.
        cam_pos.y = player_pos.y = 0;

        transform.rotation = Quaternion.RotateTowards(
            transform.rotation,
            Quaternion.LookRotation(player_pos - cam_pos),
            (Speed * Time.deltaTime)
        );
    }
}

}
