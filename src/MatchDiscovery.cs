/*
 * Wraps the UNet matchmaker. Once asked to, it polls the online match list every 5 seconds and
 * publishes successful results through MatchListUpdated, and it creates matches on request. For a
 * created match, the access token is registered and the server listens on port 9000 before
 * MatchCreated is raised, so subscribers can start hosting right away. Joining a listed match
 * registers its access token and starts the client on it. The matchmaker starts in
 * Start, so listing and creating rely on Start having run on the object that holds
 * NetworkManager2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace Oblerio
{
    public class MatchDiscovery : MonoBehaviour
    {
        private bool matchCreated;
        private NetworkManager2 manager;
        public List<MatchDesc> MatchList = new List<MatchDesc>();

        public event Action<List<MatchDesc>> MatchListUpdated;
        public event Action MatchCreated;

        // Use this for initialization
        void Start()
        {
            manager = GetComponent<NetworkManager2>();

            manager.StartMatchMaker();
        }

        public void StartMatchList() {
            StartCoroutine("list_matches");
        }

        public void StopMatchList() {
            StopCoroutine("list_matches");
        }

        /// <summary>
        /// Polls while the component is enabled. A cycle is skipped while the matchmaker is not
        /// ready yet. Each request asks for page 0 with up to 25 results and an empty name filter.
        /// </summary>
        private IEnumerator list_matches()
        {
            yield return new WaitForSeconds(1f);

            while (enabled)
            {
                if (manager != null && manager.matchMaker != null)
                {
                    manager.matchMaker.ListMatches(0, 25, "", OnMatchList);
                }

                yield return new WaitForSeconds(5f);
            }
        }

        /// <summary>
        /// A failed or match-less response leaves the previous MatchList and its listeners
        /// untouched.
        /// </summary>
        private void OnMatchList(ListMatchResponse matchListResponse)
        {
            if (matchListResponse.success && matchListResponse.matches != null)
            {
                MatchList = matchListResponse.matches;
                Debug.Log("MatchList: "+MatchList.Count);
                if(MatchListUpdated != null) MatchListUpdated(MatchList);
            }
        }

        /// <summary>
        /// Every match created here is advertised, holds 6 players, has no password and is named
        /// after the level.
        /// </summary>
        public void CreateMatch(string level_name)
        {
            CreateMatchRequest create = new CreateMatchRequest();
            create.name = level_name;
            create.size = 6;
            create.advertise = true;
            create.password = "";
            manager.matchMaker.CreateMatch(create, OnMatchCreate);
        }


        private void OnMatchCreate(CreateMatchResponse matchResponse)
        {
            if (matchResponse.success)
            {
                Debug.Log("Create match succeeded");
                matchCreated = true;

                Utility.SetAccessTokenForNetwork(matchResponse.networkId, new NetworkAccessToken(matchResponse.accessTokenString));

                NetworkServer.Listen(new MatchInfo(matchResponse), 9000);
                if (MatchCreated != null) MatchCreated();
            }
            else
            {
                Debug.LogError("Create match failed: " + matchResponse.extendedInfo);
            }
        }

        public void JoinMatch(MatchDesc match)
        {
            manager.matchMaker.JoinMatch(match.networkId, "", OnMatchJoined);
        }

        private void OnMatchJoined(JoinMatchResponse matchResponse)
        {
            if (matchResponse.success)
            {
                Utility.SetAccessTokenForNetwork(matchResponse.networkId, new NetworkAccessToken(matchResponse.accessTokenString));
                manager.StartClient(new MatchInfo(matchResponse));
            }
            else
            {
                Debug.LogError("Join match failed: " + matchResponse.extendedInfo);
            }
        }
    }
}
