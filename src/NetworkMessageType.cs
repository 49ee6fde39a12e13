/*
 * The kinds of message the LAN game sends. A message starts with its type written as an int, so
 * the numbers must stay the same on every peer: add new kinds at the end.
 */
namespace Oblerio
{
    public enum NetworkMessageType
    {
        // Server role, sent by NetworkConnection.
        ServerOn,
        ServerOff,

        // Player body.
        PlayerSpawn,
        PlayerPosition,
        PlayerGrounded,
        PlayerDead,
        PlayerRespawn,
        ApplyHit,

        // VR tag game.
        HeadPosition,
        PlayerActivated,
        StartTimer,

        // Weapons.
        ShootAssaultRifle,
        ShootAssaultRifleEmpty,
        ShootHeavyRifle,
        ShootHeavyRifleEmpty,
        ShootShootgun,
        ShootShootgunEmpty,

        // Shared pickups.
        PickupRequest,
        PickupCommit,
        PickupReject,

        // Physics crates.
        BoxPosition,
        BoxApplyHit,

        // Shared scores (NetworkScores) and ammo spawns (NetworkAmmoSpawner).
        InitScores,
        UpdateScores,
        RemoteSpawn,
    }
}
