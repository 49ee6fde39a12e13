/*
 * Keeps a list of local-network games heard through UNet broadcast discovery, and switches between
 * listening and advertising as the attached NetworkManager2 starts or stops a server. Received
 * broadcasts go into a staging dictionary keyed by IP. A coroutine periodically moves those
 * entries into the public dictionary and drops any game not heard since its previous pass, raising
 * GameRemoved for each one dropped. Starting a server or client halts that coroutine, and stopping
 * a server resumes listening and restarts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace Oblerio
{
    [RequireComponent(typeof(NetworkManager))]
    public class GameDiscovery : NetworkDiscovery
    {
        private NetworkManager2 manager;

        private float last_time;

        /// <summary>
        /// Public view of the games. An entry is removed at the first pass that finds no broadcast
        /// from its IP since the pass before.
        /// </summary>
        public Dictionary<string, OpenGame> OpenGames = new Dictionary<string, OpenGame>();
        /// <summary>
        /// Staging set filled by broadcasts and cleared after each pass, so it holds only the games
        /// heard during the current interval.
        /// </summary>
        private Dictionary<string, OpenGame> openGames = new Dictionary<string, OpenGame>();

        public class OpenGame
        {
            public string Name;
            public string IP;
            public int Port;
            public string Level;
        }

        public event Action<OpenGame> GameCreated;
        public event Action<OpenGame> GameRemoved;

        void Start()
        {
            Initialize();
            StartAsClient();

            manager = GetComponent<NetworkManager2>();
            manager.OnStartServerEvent += StartServer;
            manager.OnStopServerEvent += StopServer;
            manager.OnStartClientEvent += StartClient;

            StartCoroutine("UpdateGameList");
        }

        void StartClient(NetworkClient obj)
        {
            StopCoroutine("UpdateGameList");
        }

        void StartServer()
        {
            StopCoroutine("UpdateGameList");

            StopClient();
            // Broadcasts vrtps:name:ip:port:level, the form OnReceivedBroadcast reads: this device,
            // the manager's address and port, and its online scene, read here at server start
            // before NetworkManager2 clears it after the scene change.
            StartAsServer("vrtps:" + SystemInfo.deviceName.Replace(':', ' ') + ":" + manager.networkAddress + ":"
                + manager.networkPort + ":" + manager.onlineScene);
        }

        void StopServer()
        {
            StopCoroutine("UpdateGameList");

            StopBroadcast();
            StartAsClient();

            StartCoroutine("UpdateGameList");
        }

        /// <summary>
        /// Expects colon-separated data of the form vrtps:name:ip:port:level and ignores any other
        /// prefix. Entries are keyed by the IP inside the payload, not by fromAddress, so repeated
        /// broadcasts update a single entry, the listed one once the game is in OpenGames.
        /// GameCreated fires on every matching broadcast,
        /// including repeats.
        /// </summary>
        public override void OnReceivedBroadcast(string fromAddress, int fromPort, string data)
        {
            last_time = Time.time;
            // Retrieve Server IPv4 Address from data
            string[] dataArr = data.Split(':');
            if(dataArr[0] == "vrtps") {
                string name = dataArr[1];

                string ip = dataArr[2];
                int port = Convert.ToInt32(dataArr[3]);

                string level = dataArr[4];

                OpenGame game;
                if (!openGames.ContainsKey(ip)) {
                    game = OpenGames.ContainsKey(ip) ? OpenGames[ip] : new OpenGame();
                    openGames.Add(ip, game);
                } else {
                    game = openGames[ip];
                }

                game.Name = name;
                game.IP = ip;
                game.Port = port;
                game.Level = level;

                if (GameCreated != null) GameCreated(game);
            }
        }

        /// <summary>
        /// Example: passes run at t=1, 31 and 61. A game last heard at t=20 is kept at t=31 and
        /// removed at t=61.
        /// </summary>
        IEnumerator UpdateGameList()
        {
            yield return new WaitForSeconds(1f);

            while(true)
            {
                var keys_to_remove = new List<string>();
                foreach(var game in OpenGames) {
                    if(!openGames.ContainsKey(game.Key)) {
                        keys_to_remove.Add(game.Key);

                        if(GameRemoved != null) GameRemoved(game.Value);
                    }
                }
                // Removals are collected first because a Dictionary cannot be modified while it is
                // being enumerated.
                foreach(var key in keys_to_remove) OpenGames.Remove(key);

                foreach(var game in openGames)  {
                    if(!OpenGames.ContainsKey(game.Key)) OpenGames.Add(game.Key, game.Value);
                }
                openGames.Clear();

                yield return new WaitForSeconds(30f);
            }
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
