// Unity engine stand-in written for this project: UNet's matchmaker API (NetworkMatch and its
// requests and responses) in the form the game's scripts use. The matchmaker is kept in this
// process: CreateMatch records the match and answers with its ids, ListMatches answers the
// recorded ones, JoinMatch takes a seat in a recorded one. A match lasts as long as the NetworkMatch that created it (its host's game).
// Answers arrive on the next frame, as a coroutine, like UNet's web requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
	public class CreateMatchRequest
	{
		public string name { get; set; }
		public uint size { get; set; }
		public bool advertise { get; set; }
		public string password { get; set; }
	}

	// What the create and join answers share: the match's ids and the access token to it.
	public class MatchResponse
	{
		public bool success { get; set; }
		public string extendedInfo { get; set; }
		public NetworkID networkId { get; set; }
		public NodeID nodeId { get; set; }
		public string accessTokenString { get; set; }
	}

	public class CreateMatchResponse : MatchResponse
	{
	}

	public class MatchDesc
	{
		public NetworkID networkId { get; set; }
		public string name { get; set; }
		public int maxSize { get; set; }
		public int currentSize { get; set; }
		public bool isPrivate { get; set; }
	}

	public class ListMatchResponse
	{
		public bool success { get; set; }
		public string extendedInfo { get; set; }
		public List<MatchDesc> matches { get; set; }
	}

	public class JoinMatchResponse : MatchResponse
	{
	}

	public class MatchInfo
	{
		public MatchInfo(MatchResponse matchResponse)
		{
			networkId = matchResponse.networkId;
			nodeId = matchResponse.nodeId;
			accessToken = new NetworkAccessToken(matchResponse.accessTokenString);
		}

		public NetworkID networkId { get; private set; }
		public NodeID nodeId { get; private set; }
		public NetworkAccessToken accessToken { get; private set; }
	}

	public class NetworkMatch : MonoBehaviour
	{
		public delegate void ResponseDelegate<T>(T response);

		class Record
		{
			public MatchDesc desc;
			public bool advertise;
			public NetworkMatch owner;
		}

		// The matches created in this process, oldest first.
		static readonly List<Record> matches = new List<Record>();
		static ulong next_network_id = 1;
		static ushort next_node_id = 1;

		public Coroutine CreateMatch(CreateMatchRequest req, ResponseDelegate<CreateMatchResponse> callback)
		{
			var desc = new MatchDesc
			{
				networkId = (NetworkID)next_network_id++,
				name = req.name,
				maxSize = (int)req.size,
				currentSize = 1,
				isPrivate = !string.IsNullOrEmpty(req.password),
			};
			matches.Add(new Record { desc = desc, advertise = req.advertise, owner = this });
			var response = new CreateMatchResponse
			{
				success = true,
				extendedInfo = "",
				networkId = desc.networkId,
				nodeId = (NodeID)next_node_id++,
				accessTokenString = NewAccessToken(),
			};
			return StartCoroutine(Answer(callback, response));
		}

		/// <summary>Answers one page of the advertised matches whose names contain the filter.</summary>
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, ResponseDelegate<ListMatchResponse> callback)
		{
			var found = new List<MatchDesc>();
			int skip = Math.Max(0, startPageNumber) * Math.Max(0, resultPageSize);
			foreach (var m in matches)
			{
				if (!m.advertise) continue;
				if (!string.IsNullOrEmpty(matchNameFilter) && (m.desc.name == null || !m.desc.name.Contains(matchNameFilter))) continue;
				if (skip > 0) { skip--; continue; }
				if (found.Count >= resultPageSize) break;
				found.Add(m.desc);
			}
			var response = new ListMatchResponse { success = true, extendedInfo = "", matches = found };
			return StartCoroutine(Answer(callback, response));
		}

		/// <summary>Takes a seat in the recorded match; a match that is gone or full refuses.</summary>
		public Coroutine JoinMatch(NetworkID netId, string matchPassword, ResponseDelegate<JoinMatchResponse> callback)
		{
			var found = matches.Find(m => m.desc.networkId == netId);
			var response = new JoinMatchResponse { success = false, extendedInfo = "no such match" };
			if (found != null && found.desc.currentSize >= found.desc.maxSize) response.extendedInfo = "match full";
			else if (found != null)
			{
				found.desc.currentSize++;
				response = new JoinMatchResponse
				{
					success = true,
					extendedInfo = "",
					networkId = netId,
					nodeId = (NodeID)next_node_id++,
					accessTokenString = NewAccessToken(),
				};
			}
			return StartCoroutine(Answer(callback, response));
		}

		void OnDestroy()
		{
			matches.RemoveAll(m => ReferenceEquals(m.owner, this));
		}

		static IEnumerator Answer<T>(ResponseDelegate<T> callback, T response)
		{
			yield return null;
			if (callback != null) callback(response);
		}

		static string NewAccessToken()
		{
			return Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));
		}
	}
}
