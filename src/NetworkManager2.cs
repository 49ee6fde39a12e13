/*
 * Extends UNet's NetworkManager with server, client and host flags kept in step with the start and
 * stop callbacks. It also raises events so other components can react when a server starts or
 * stops or when a client starts. A second manager destroys its own game object when enabled,
 * leaving the existing singleton in place. StopAll reads the flags to shut down whatever roles are
 * running.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    // Extends Unity's Network Manager to deal with active game session tracking.
    public class NetworkManager2 : UnityEngine.Networking.NetworkManager
    {
        [HideInInspector]
        public bool isServer;

        [HideInInspector]
        public bool isClient;

        [HideInInspector]
        public bool isHost;

        public event Action OnStartServerEvent;
        public event Action OnStopServerEvent;
        public event Action<NetworkClient> OnStartClientEvent;

        private void OnEnable()
        {
            if (singleton != null && singleton != this)
            {
                Destroy(gameObject);
            }
        }


        public override void OnStartServer()
        {
            // The flag is set before the event fires, so handlers see the new state.
            isServer = true;
            base.OnStartServer();
            if (OnStartServerEvent != null) OnStartServerEvent();
        }

        public override void OnStopServer()
        {
            isServer = false;
            base.OnStopServer();
            if (OnStopServerEvent != null) OnStopServerEvent();
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            base.OnServerSceneChanged(sceneName);
            // Cleared once the server has switched scenes. The match menu sets it again before
            // hosting.
            onlineScene = null;
        }


        public override void OnStartHost()
        {
            isClient = true;
            isHost = true;
            base.OnStartHost();
        }

        public override void OnStopHost()
        {
            isClient = false;
            isHost = false;
            base.OnStopHost();
        }

        public override void OnStartClient(NetworkClient client)
        {
            isClient = true;
            base.OnStartClient(client);
            if(OnStartClientEvent != null) OnStartClientEvent(client);
        }

        public override void OnStopClient()
        {
            isClient = false;
            base.OnStopClient();
        }

        private void OnApplicationQuit()
        {
        }

        private void OnApplicationPause(bool pauseStatus)
        {
        }

        /// <summary>
        /// Stopping the host also stops its server and client, and their callbacks clear the flags,
        /// so the later checks don't stop those roles a second time.
        /// </summary>
        public void StopAll()
        {
            if (isHost) StopHost();
            if (isServer) StopServer();
            if (isClient) StopClient();
        }
    }
}
