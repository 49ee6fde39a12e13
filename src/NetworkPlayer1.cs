/*
 * A networked player for Unity's UNET layer. The local player sends its input to the server as
 * commands, and the server owns the position. Each frame the local player sends its movement input
 * scaled by frame time and, on a left click, a shot ray. Each physics step it also sends the mouse
 * ray. On the server, CmdMove shifts the transform and stores the result in the server_pos sync
 * variable. OnSerialize and OnDeserialize carry that value to clients, where UpdateTransform eases
 * the object toward it. The Call, Invoke and registration members pack, route and unpack these
 * commands by numeric ID.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkPlayer1 : NetworkBehaviour
    {
        
        /// <summary>
        /// Multiplied by Time.deltaTime in UpdateTransform, so a rate of 10 at 60 fps closes about
        /// a sixth of the remaining gap each frame.
        /// </summary>
        [SerializeField]
        private float LerpRate;

        /// <summary>
        /// Applied on the server to input that is already scaled by frame time, so at full input
        /// the object moves MoveSpeed units per second.
        /// </summary>
        [SerializeField]
        private float MoveSpeed;
        
        /// <summary>
        /// Assigned through Networkserver_pos so that the change sets dirty bit 1 and is sent to
        /// clients.
        /// </summary>
        [SyncVar]
        private Vector3 server_pos;
        /// <summary>
        /// Carried to clients under dirty bit 2.
        /// </summary>
        [SyncVar]
        private Quaternion server_rot;

        private string net_id;
        
        //---------------------------------------------------    
        // работает на всех машинах
        private void Start()
        {
            // Names the object by its network ID, for example LocalPlayer (3), so the local and
            // remote copies can be told apart in the hierarchy.
            net_id = GetComponent<NetworkIdentity>().netId.ToString();
            
            if (isLocalPlayer) {
                gameObject.name = "LocalPlayer ("+ net_id + ")";
            } else {
                 gameObject.name = "RemotePlayer (" + net_id + ")";
            }
        }
        //---------------------------------------------------   
        // update is called once per frame
        private void Update()
        { 
            if (isLocalPlayer) { // проверка является ли текущий объект управляемый машиной игрока
                process_move(); // если являетс, то произвести операцию перемещения
                process_shoot();
            }
            // Runs on every client, including the local player's own object, so the owner is also
            // pulled toward the server position.
            if (isClient) {
                UpdateTransform(); // обновить позицию клиента ( для других машин )
            }            
        }
        //--------------------------------------------------
        // фиксированый update - вызывается для всех машин
        private void FixedUpdate()
        {
            if (isLocalPlayer) {
                // Sent every physics step whether or not there is input, so the server-side marker
                // follows the cursor continuously.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                CallCmdRaycast(ray.origin, ray.direction);     
            }
        }
        // Чтение ввода пользователя и вызов комманд
        //--------------------------------------------------
        private void process_move()
        {
            Vector2 input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            // No command is sent while both axes are at rest.
            if (input.magnitude > 0f) {
                // Scaled by this client's frame time, so the speed doesn't depend on the frame rates.
                CallCmdMove(input * Time.deltaTime);
            }
        }

        private void process_shoot()
        {
            // GetMouseButtonDown is true only on the frame of the press, so holding the button
            // fires once.
            if (Input.GetMouseButtonDown(0)) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                CallCmdShoot(ray.origin, ray.direction);
            }
        }
        //--------------------------------------------------
        // вычислит куда смотрит луч - уже на серверной машине - в объекте игрока
        [Command] 
        private void CmdRaycast(Vector3 origin, Vector3 direction)
        {
            RaycastHit hit; 
            if(Physics.Raycast(origin, direction, out hit)) {
                Debug.DrawLine(origin, hit.point, Color.green);
                // Moves the scene object named Sphere to the point where the cursor ray lands in
                // the server's physics scene.
                GameObject.Find("Sphere").transform.position = hit.point;
            }            
        }
        //---------------------------------------------------
        // Перемещение на сервере
        [Command]
        private void CmdMove(Vector2 input)
        {
            // The input arrives already scaled by the client's frame time. Its x maps to world X
            // and its y to world Z.
            transform.position += new Vector3(input.x*MoveSpeed,0, input.y*MoveSpeed);
            // Assigning through the property instead of the field marks the value dirty, so
            // clients receive the new position.
            Networkserver_pos = transform.position;
        }

        [Command] 
        private void CmdShoot(Vector3 origin, Vector3 direction)
        {
            RaycastHit hit;
            if (Physics.Raycast(origin, direction, out hit)) {
                // Only colliders with an INetworkHit component receive CmdHit, and the final
                // argument passed is a fixed 1.0.
                var _hit = hit.collider.GetComponent<INetworkHit>();
                LogUI.Write("CmdShoot (has hit)");
                if (_hit!=null) {
                    _hit.CmdHit(origin,direction,hit.point, 1.0f);
                }
            
            }
        }
        //-------------------------------
        // обновление позиции на клиенте
        [Client]
        void UpdateTransform() 
        {          
            // Returns early with a warning if no client is running.
            if (!NetworkClient.active) {
                Debug.LogWarning("[Client] function '" + "System.Void Oblerio.NetworkPlayer1::UpdateTransform()" + "' called on server");
                return;
            }           
            transform.position = Vector3.Lerp(transform.position, server_pos, Time.deltaTime * LerpRate);            
        }
        
        void UNetVersion() {}

        /// <summary>
        /// The setter goes through SetSyncVar with mask 1u, which marks bit 1 in syncVarDirtyBits.
        /// </summary>
        public Vector3 Networkserver_pos
        {
            get
            {
                return server_pos;
            }
            set
            {
                SetSyncVar<Vector3>(value,ref server_pos,1u);
            }
        }

        public Quaternion Networkserver_rot
        {
            get
            {
                return server_rot;
            }
            set
            {
                SetSyncVar<Quaternion>(value,ref server_rot,2u);
            }
        }

        /// <summary>
        /// The server-side entry point for a received CmdRaycast. It reads the two vectors in the
        /// order CallCmdRaycast wrote them and does nothing unless a server is active.
        /// </summary>
        protected static void InvokeCmdCmdRaycast(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdRaycast called on client.");
                return;
            }
            ((NetworkPlayer1)obj).CmdRaycast(reader.ReadVector3(), reader.ReadVector3());
        }

        protected static void InvokeCmdCmdMove(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdMove called on client.");
                return;
            }
            ((NetworkPlayer1)obj).CmdMove(reader.ReadVector2());
        }

        protected static void InvokeCmdCmdShoot(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdShoot called on client.");
                return;
            }
            ((NetworkPlayer1)obj).CmdShoot(reader.ReadVector3(), reader.ReadVector3());
        }

        /// <summary>
        /// On a host the command runs directly. On a pure client the arguments are packed after a
        /// header, the command ID and this object's network ID, then sent on channel 0.
        /// </summary>
        public void CallCmdRaycast(Vector3 origin, Vector3 direction)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdRaycast called on server.");
                return;
            }
            if (isServer) {
                CmdRaycast(origin, direction);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdRaycast);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(origin);
            networkWriter.Write(direction);
            SendCommandInternal(networkWriter, 0, "CmdRaycast");
        }

        /// <summary>
        /// Packs the same way as CallCmdRaycast, with a single Vector2 as the payload.
        /// </summary>
        public void CallCmdMove(Vector2 input)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdMove called on server.");
                return;
            }
            if (isServer) {
                CmdMove(input);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdMove);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(input);
            SendCommandInternal(networkWriter, 0, "CmdMove");
        }

        /// <summary>
        /// Packs the same way as CallCmdRaycast, with the shot ray's origin and direction as the
        /// payload.
        /// </summary>
        public void CallCmdShoot(Vector3 origin, Vector3 direction)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdShoot called on server.");
                return;
            }
            if (isServer) {
                CmdShoot(origin, direction);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdShoot);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(origin);
            networkWriter.Write(direction);
            SendCommandInternal(networkWriter, 0, "CmdShoot");
        }

        /// <summary>
        /// Each ID is used both when sending and in the static constructor's registration, so
        /// sender and handler always agree.
        /// </summary>
        private static int kCmdCmdRaycast = -93818553;

        private static int kCmdCmdMove = -78711373;

        private static int kCmdCmdShoot = 1860241021;

        /// <summary>
        /// Runs once for the type before first use. It maps each command ID to its Invoke handler
        /// so that incoming commands reach the right method.
        /// </summary>
        static NetworkPlayer1()
        {
            RegisterCommandDelegate(typeof(NetworkPlayer1), kCmdCmdRaycast, new CmdDelegate(InvokeCmdCmdRaycast));
            RegisterCommandDelegate(typeof(NetworkPlayer1), kCmdCmdMove, new CmdDelegate(InvokeCmdCmdMove));
            RegisterCommandDelegate(typeof(NetworkPlayer1), kCmdCmdShoot, new CmdDelegate(InvokeCmdCmdShoot));
            NetworkCRC.RegisterBehaviour("NetworkPlayer1", 0);
        }

        /// <summary>
        /// With forceAll, both values are written unconditionally. Otherwise the dirty mask comes
        /// first, followed by whichever values changed: with mask 3u both follow, while with 0u
        /// only the mask is written and false is returned.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool result;
            if (forceAll) {
                writer.Write(server_pos);
                writer.Write(server_rot);
                result = true;
            } else {
                bool wrote_dirty_bits = false;
                if ((syncVarDirtyBits & 1u) != 0u) {
                    if (!wrote_dirty_bits) {
                        writer.WritePackedUInt32(syncVarDirtyBits);
                        wrote_dirty_bits = true;
                    }
                    writer.Write(server_pos);
                }
                if ((syncVarDirtyBits & 2u) != 0u) {
                    if (!wrote_dirty_bits) {
                        writer.WritePackedUInt32(syncVarDirtyBits);
                        wrote_dirty_bits = true;
                    }
                    writer.Write(server_rot);
                }
                if (!wrote_dirty_bits) {
                    writer.WritePackedUInt32(syncVarDirtyBits);
                }
                result = wrote_dirty_bits;
            }
            return result;
        }

        /// <summary>
        /// Mirrors OnSerialize. The initial state reads both values with no mask; updates read the
        /// mask and then only the flagged values, in bit order.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState) {
                server_pos = reader.ReadVector3();
                server_rot = reader.ReadQuaternion();
                return;
            }
            uint dirty_bits = reader.ReadPackedUInt32();
            if ((dirty_bits & 1u) != 0u) {
                server_pos = reader.ReadVector3();
            }
            if ((dirty_bits & 2u) != 0u) {
                server_rot = reader.ReadQuaternion();
            }
        }
    }
}
