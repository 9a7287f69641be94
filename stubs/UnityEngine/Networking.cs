// Stand-in for Unity's UNet matchmaking server and networking (UnityEngine.Networking, .Match,
// .Types). Unity's matchmaking server is a game's server: here a plain stand-in in this process
// keeps the matches created in it, lists them and lets one be joined. Both ends of a game are this
// process, so a [Command] or [ClientRpc] method simply runs here.
using System;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
	public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

	public class MatchInfo
	{
		public NetworkID networkId;
	}

	public class MatchInfoSnapshot
	{
		public NetworkID networkId;
		public string name;
		public int maxSize, currentSize;
		internal string password;
		internal int domain;
		internal NetworkManager host; // the host's manager, where it runs in this process
	}

	public class NetworkMatch : MonoBehaviour
	{
		// The matchmaking server's list: the matches created in this process.
		static readonly List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
		internal static MatchInfoSnapshot Find(MatchInfo info) { return info == null ? null : matches.Find(x => x.networkId == info.networkId); }

		static MatchInfo Info(MatchInfoSnapshot m) { return new MatchInfo { networkId = m.networkId }; }

		public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			MatchInfoSnapshot m = new MatchInfoSnapshot { networkId = (NetworkID)(ulong)(matches.Count + 1), name = matchName, maxSize = (int)matchSize, currentSize = 1, password = matchPassword ?? "", domain = requestDomain };
			matches.Add(m);
			callback(true, "", Info(m));
		}

		public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			MatchInfoSnapshot m = matches.Find(x => x.networkId == netId && x.domain == requestDomain);
			if (m == null) { callback(false, "match not found", null); return; }
			if (m.password != (matchPassword ?? "")) { callback(false, "wrong password", null); return; }
			if (m.currentSize >= m.maxSize) { callback(false, "match is full", null); return; }
			m.currentSize++;
			if (m.host != null && m.host.isNetworkActive) Instantiate(m.host.playerPrefab); // the host spawns the new client's player
			callback(true, "", Info(m));
		}

		public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			List<MatchInfoSnapshot> found = matches.FindAll(x => x.domain == requestDomain && x.name.Contains(matchNameFilter ?? "") && !(filterOutPrivateMatchesFromResults && x.password != ""));
			int from = Math.Min(startPageNumber * resultPageSize, found.Count);
			callback(true, "", found.GetRange(from, Math.Min(resultPageSize, found.Count - from)));
		}
	}
}

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }

	public static class NetworkServer
	{
		public static bool active { get; internal set; }
		public static bool Listen(MatchInfo matchInfo, int listenPort) { active = true; return true; }
	}

	public class NetworkManager : MonoBehaviour
	{
		static NetworkManager single;
		public static NetworkManager singleton { get { if (single == null) single = FindObjectOfType<NetworkManager>(); return single; } }

		public string matchName = "default";
		public string matchHost = "localhost";
		public int matchPort = 443;
		public NetworkMatch matchMaker;
		public GameObject playerPrefab; // the player object UNet spawns for each connection
		internal bool isNetworkActive;

		public void StartMatchMaker()
		{
			matchMaker = gameObject.AddComponent<NetworkMatch>();
		}

		// A running network manager stays across scene changes, as Unity's does.
		public void StartHost(MatchInfo info)
		{
			NetworkServer.Listen(info, 9000);
			if (NetworkMatch.Find(info) != null) NetworkMatch.Find(info).host = this;
			StartClient(info);
		}

		// Once connected and in the (next) scene, UNet spawns the registered player prefab for this end (its
		// local player). The host's own player object lives in the host's process, where its [Command]s run.
		public void StartClient(MatchInfo info = null)
		{
			isNetworkActive = true;
			DontDestroyOnLoad(gameObject);
			StartCoroutine(SpawnPlayer());
		}

		System.Collections.IEnumerator SpawnPlayer()
		{
			do yield return null; while (EngineHost.pendingScene != null); // in the scene the host changes to
			if (playerPrefab == null) yield break;
			foreach (NetworkBehaviour b in Instantiate(playerPrefab).GetComponentsInChildren<NetworkBehaviour>()) b.localPlayer = true;
		}

		public void ServerChangeScene(string newSceneName)
		{
			SceneManagement.SceneManager.LoadScene(newSceneName);
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		// This process is the server once it listens; the player object spawned for this end is its local player.
		public bool isServer { get { return NetworkServer.active; } }
		internal bool localPlayer;
		public bool isLocalPlayer { get { return localPlayer; } }
	}
}
