/*
 * Spawns the player when the scene loads. It turns off the cameras on this object and its
 * children, then instantiates the prefab at this transform. In single player it removes the
 * networking components, and without a timer it removes the timer parts. Finally it hands the
 * player to Spawned.
 */
using UnityEngine;

namespace Oblerio
{
public class PlayerSpawn : PrefabSpawner<GameObject>
{
    public enum PlayerSpawnType
    {
        Auto, Standard, VR
    }

    public GameObject PrefabVR;
    public GameObject PrefabStandard;
    public PlayerSpawnType Type;
    public bool Multiplayer;
    public bool Timer;

    void Awake()
    {
        var cam = GetComponent<Camera>();
        // Disables this object's own camera, and below the cameras of its children, before the
        // player exists.
        if(cam != null) cam.enabled = false;

        foreach(var child_cam in GetComponentsInChildren<Camera>())
            child_cam.enabled = false;

        // Standard takes the standard prefab; Auto, like CameraSpawn's Auto, takes the VR one.
        var prefab = Type == PlayerSpawnType.Standard ? PrefabStandard : PrefabVR;
        var player = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
        
        if(!Multiplayer)
        {
            Destroy(player.GetComponent<LocalPlayerHead>());
            Destroy(player.GetComponent<LocalGamePlayer>());
            Destroy(player.GetComponent<NetworkObject>());
        }

        if(!Timer)
        {
            var timer = player.GetComponent<TimerHud>();

            // The timer's text object is removed along with the timer component.
            Destroy(timer.Text);
            Destroy(timer);
        }

        Spawned(player);
    }
}

}
