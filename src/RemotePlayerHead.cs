/*
 * Shows another player's head from pose messages. Each HeadPosition message moves the current pose
 * into the previous slot and stores the new one. Every frame the head blends between the two
 * poses. The blend speeds up as the gap between the last two messages grows.
 */
using UnityEngine;

namespace Oblerio
{
public class RemotePlayerHead : MonoBehaviour
{	
    public float RemoteLerpRate = 15f;

    [HideInInspector]
    public RemoteState RemoteCurrent = new RemoteState();
    [HideInInspector]
    public RemoteState RemotePrev = new RemoteState();

    [HideInInspector]
    public NetworkObject net;

    [HideInInspector]
    public Rigidbody rb;

    public Transform Model;

    /// <summary>
    /// Seconds between the last two messages; it starts at one for the blends that run before a
    /// second message arrives.
    /// </summary>
    float prev_lag_time = 1f;
    float lag_time;
    float lerp_rate;

    /// Start
    //
    void Start()
	{
        // The remote head's own camera is removed.
        Destroy(GetComponentInChildren<Camera>());

		net = GetComponent<NetworkObject>();
		net.AddMessageHandler(NetworkMessageType.HeadPosition, OnHeadPosition);
    }
	
    /// Every Update
    //
	void Update()
	{
		lag_time += Time.unscaledDeltaTime;
		// The rate scales with 1 plus the previous gap: with RemoteLerpRate 15 and a 0.1 s gap it
		// grows 16.5 per second and passes 1 after about 0.06 s, past which Lerp holds at the
		// current pose.
		lerp_rate += Time.deltaTime * RemoteLerpRate * (1f + prev_lag_time);

        transform.position = Vector3.Lerp(RemotePrev.position, RemoteCurrent.position, lerp_rate);
        Model.rotation = Quaternion.Lerp(RemotePrev.rotation, RemoteCurrent.rotation, lerp_rate);
    }

    /// On_HeadPosition
    //
    void OnHeadPosition(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
    {	
        // Each message restarts the blend from the previous pose.
        lerp_rate = 0;
        
        prev_lag_time = lag_time;
        lag_time = 0;

        // Fields are copied one by one, so later writes to RemoteCurrent leave RemotePrev
        // unchanged.
        RemotePrev.CopyFrom(RemoteCurrent);

    	RemoteCurrent.position = reader.ReadVector3();
        RemoteCurrent.rotation = reader.ReadQuaternion();
        RemoteCurrent.rotation_vec = RemoteCurrent.rotation.eulerAngles;
        // Keeps only the yaw angle of the received rotation.
        RemoteCurrent.rotation_legs = new Vector3(
            0f, RemoteCurrent.rotation_vec.y, 0f
        );
    }
    
    #region Класс

    /// <summary>
    /// One received pose; two instances hold the two ends of the blend.
    /// </summary>
    public class RemoteState
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 rotation_vec = Vector3.zero;
        public Vector3 rotation_legs = Vector3.zero;

        public void CopyFrom(RemoteState from)
        {
            position = from.position;
            rotation = from.rotation;
            rotation_vec = from.rotation_vec;
            rotation_legs = from.rotation_legs;
        }
    }

    #endregion
}

}
