/*
 * Sends the local player's head pose over the network. Awake gives the object a new network id,
 * and Start subscribes to new connections, so Awake must run first. Update sends the pose
 * unreliably about ten times a second. Each new connection also gets a reliable spawn message with
 * the session start time, device model and the same pose.
 */
using UnityEngine;

namespace Oblerio
{
public class LocalPlayerHead : MonoBehaviour
{	
    [HideInInspector]
    public NetworkObject net;

    [HideInInspector]
    public Rigidbody rb;

    public Transform HeadPosition;
    public Transform HeadDirection;

    public bool DestroyInEditor;
    public float AccelerationScale = 10f;

    /// <summary>
    /// Seconds left until the next pose broadcast; it starts at zero, so the first Update sends at
    /// once.
    /// </summary>
    float broadcast_pos_timeout;
    Vector3 init_pos;
    Vector3 gyro_shift = Vector3.zero;

    void Awake()
    {
    	rb = GetComponent<Rigidbody>();
        net = GetComponent<NetworkObject>();
        net.uid = new NetUid();
    }

    void Start()
    {
        net.manager.OnConnection += OnConnection;
        init_pos = transform.position;
    }

    /// Every Update: broadcast head position 
    //
    void Update()
    {
        broadcast_pos_timeout -= Time.unscaledDeltaTime;
        if(broadcast_pos_timeout <= 0f)
        {
            // Resetting to 0.1 s limits broadcasts to about ten per second at any frame rate, and
            // unscaled time keeps the timer running while game time is slowed.
            broadcast_pos_timeout = 0.1f;

            var msg = net.InitWriter(NetworkMessageType.HeadPosition);
            // Position is written before rotation, the order the remote side reads them in.
            msg.Write(HeadPosition.position);
            msg.Write(HeadDirection.rotation);

            net.SendUnReliable(msg.AsArray());
        }
    }

    /// On Connection: send PlayerSpawn message to the new connection
    //
    void OnConnection(NetworkManager manager, NetworkConnection cn)
    {
        var msg = net.InitWriter(NetworkMessageType.PlayerSpawn);
        msg.Write(manager.StartTime);
        msg.Write(SystemInfo.deviceModel);
        msg.Write(HeadPosition.position);
        msg.Write(HeadDirection.rotation);

        // Sent reliably and only to the new connection, so a player who joins late learns about
        // this one once.
        net.SendReliable(cn.id, msg.AsArray());
    }

}

}
