// Stand-in for the networking service's client (PUN's PhotonNetwork): connects to the relay server
// (stubs/PhotonServer) at serverAddress, this machine by default, joins rooms and passes RPCs,
// instantiations and view updates. Incoming messages are handled between frames on the main thread
// (Service), and not while a scene is loading; a message for a view that does not exist yet waits
// until the scene that holds it has loaded.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

public class RoomOptions
{
	public byte MaxPlayers;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class Room
{
	bool open = true, visible = true;
	public string Name;
	public int MaxPlayers;
	public int PlayerCount => PhotonNetwork.playerList.Length;
	public bool IsOpen { get => open; set { open = value; PhotonNetwork.SendRoomFlags(); } }
	public bool IsVisible { get => visible; set { visible = value; PhotonNetwork.SendRoomFlags(); } }
}

public static class PhotonNetwork
{
	/// <summary>Where the relay server listens: host:port.</summary>
	public static string serverAddress = "127.0.0.1:5055";
	public static bool connected;
	public static PhotonPlayer player = new PhotonPlayer { ID = -1, NickName = "" };
	public static PhotonPlayer[] playerList = new PhotonPlayer[0];
	public static Room room;
	public static IPunPrefabPool PrefabPool;

	static StreamWriter writer;
	static ConcurrentQueue<JsonObject> incoming = new ConcurrentQueue<JsonObject>();
	static readonly List<JsonObject> waiting = new List<JsonObject>();
	static readonly List<PhotonView> instantiated = new List<PhotonView>();
	static int lastViewId, ping;
	static DateTime helloSent;

	public static string playerName
	{
		get => player.NickName;
		set { player.NickName = value; if (connected) Send(new JsonObject { ["op"] = "name", ["name"] = value }); }
	}
	public static PhotonPlayer masterClient => playerList.OrderBy(p => p.ID).FirstOrDefault();
	public static bool isMasterClient => masterClient == player;
	public static bool inRoom => room != null;
	/// <summary>
	/// The ping is measured once, from the hello to the server's reply, and never refreshed, while
	/// PUN keeps it current with the round-trip time.
	/// </summary>
	public static int GetPing() => ping;

	internal static bool IsLocal(PhotonPlayer owner) => owner == null ? !inRoom || isMasterClient : owner == player;

	/// <summary>
	/// gameVersion is ignored here, so clients of any version meet in the same rooms, while PUN
	/// keeps different versions apart.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		try
		{
			var parts = serverAddress.Split(':');
			var tcp = new TcpClient();
			tcp.Connect(parts[0], int.Parse(parts[1]));
			writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
			var reader = new StreamReader(tcp.GetStream());
			var queue = incoming;
			new Thread(() =>
			{
				try { string line; while ((line = reader.ReadLine()) != null) queue.Enqueue(JsonNode.Parse(line).AsObject()); }
				catch (Exception) { }
				queue.Enqueue(new JsonObject { ["ev"] = "disconnected" });
			}) { IsBackground = true }.Start();
			helloSent = DateTime.UtcNow;
			Send(new JsonObject { ["op"] = "hello", ["name"] = player.NickName });
			return true;
		}
		catch (Exception)
		{
			incoming.Enqueue(new JsonObject { ["ev"] = "connectFailed" });
			return false;
		}
	}

	/// <summary>Drops the connection and forgets the room at once, as a phone that is switched off.</summary>
	public static void Disconnect()
	{
		writer?.BaseStream.Close();
		writer = null;
		connected = false;
		room = null;
		playerList = new PhotonPlayer[0];
		incoming = new ConcurrentQueue<JsonObject>();
		waiting.Clear();
		instantiated.Clear();
	}

	public static bool JoinRandomRoom() => Send(new JsonObject { ["op"] = "joinRandom" });
	public static bool JoinRoom(string roomName) => Send(new JsonObject { ["op"] = "join", ["room"] = roomName });
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
		Send(new JsonObject { ["op"] = "create", ["room"] = roomName, ["max"] = (int)roomOptions.MaxPlayers });

	public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		foreach (var view in instantiated) if (view) UnityEngine.Object.Destroy(view.gameObject);
		instantiated.Clear();
		if (connected && inRoom) return Send(new JsonObject { ["op"] = "leave" });
		LeftRoom();
		return true;
	}

	static void LeftRoom()
	{
		room = null;
		playerList = new PhotonPlayer[0];
		waiting.Clear();
		EngineLoop.Broadcast("OnLeftRoom");
	}

	internal static void SendRoomFlags()
	{
		if (inRoom) Send(new JsonObject { ["op"] = "props", ["open"] = room.IsOpen, ["visible"] = room.IsVisible });
	}

	/// <summary>
	/// group is ignored here; in PUN it sets the interest group of the object's messages.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		int viewId = player.ID * 1000 + ++lastViewId;
		var go = Spawn(prefabName, position, rotation, viewId, player);
		Send(new JsonObject { ["op"] = "instantiate", ["prefab"] = prefabName, ["view"] = viewId, ["pos"] = Vec(position), ["rot"] = Rot(rotation) });
		return go;
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int viewId, PhotonPlayer owner)
	{
		var go = PrefabPool.Instantiate(prefabName, position, rotation);
		var view = go.GetPhotonView();
		view.viewID = viewId;
		view.owner = owner;
		instantiated.Add(view);
		EngineLoop.Awaken(go);
		return go;
	}

	internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		bool toMe = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && isMasterClient);
		if (!inRoom || !connected)
		{
			if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered) view.Execute(methodName, parameters);
			return;
		}
		// Buffered targets are treated as unbuffered: a player who joins later never gets these
		// calls, unlike PUN, which replays buffered RPCs to late joiners.
		string relay = target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer ? "All"
			: target == PhotonTargets.MasterClient ? (isMasterClient ? null : "MasterClient") : "Others";
		if (relay != null)
		{
			var args = new JsonArray();
			foreach (var p in parameters) args.Add(Arg(p));
			Send(new JsonObject { ["op"] = "rpc", ["view"] = view.viewID, ["method"] = methodName, ["args"] = args, ["target"] = relay });
		}
		if (toMe) view.Execute(methodName, parameters);
	}

	static bool Send(JsonObject message)
	{
		if (writer == null) return false;
		try { writer.WriteLine(message.ToJsonString()); return true; }
		catch (Exception) { return false; }
	}

	/// <summary>
	/// Only int, float and bool keep their type; anything else, a Vector3 for instance, arrives as
	/// its ToString text, whereas PUN sends such types as themselves.
	/// </summary>
	static JsonNode Arg(object p) => p switch
	{
		int i => new JsonObject { ["i"] = i },
		float f => new JsonObject { ["f"] = f },
		bool b => new JsonObject { ["b"] = b },
		_ => new JsonObject { ["s"] = p?.ToString() },
	};

	static object Unarg(JsonNode n)
	{
		var o = n.AsObject();
		if (o.ContainsKey("i")) return (int)o["i"];
		if (o.ContainsKey("f")) return (float)o["f"];
		if (o.ContainsKey("b")) return (bool)o["b"];
		return (string)o["s"];
	}

	static JsonArray Vec(Vector3 v) => new JsonArray(v.x, v.y, v.z);
	static JsonArray Rot(Quaternion q) => new JsonArray(q.x, q.y, q.z, q.w);
	static Vector3 ToVec(JsonNode n) => new Vector3((float)n[0], (float)n[1], (float)n[2]);
	static Quaternion ToRot(JsonNode n) => new Quaternion((float)n[0], (float)n[1], (float)n[2], (float)n[3]);

	static PhotonPlayer Player(int actor) => playerList.FirstOrDefault(p => p.ID == actor);

	static PhotonView View(int viewId) => EngineLoop.objects.Where(o => o.activeInHierarchy)
		.Select(o => o.GetComponent<PhotonView>()).FirstOrDefault(v => v != null && v.viewID == viewId);

	/// <summary>Called by the host between frames: handles what came in, and sends this phone's views about ten times a second.</summary>
	public static void Service()
	{
		if (EngineLoop.loading) return;
		foreach (var m in waiting.ToList())
			if (View((int)m["view"]) != null) { waiting.Remove(m); Handle(m); }
		while (incoming.TryDequeue(out var m)) Handle(m);
		if (inRoom && Time.frameCount % 3 == 0) SendViews();
	}

	static void SendViews()
	{
		foreach (var view in instantiated.Where(v => v && v.isMine).ToList())
		{
			var stream = new PhotonStream { isWriting = true };
			// Every IPunObservable on the object is written, and on receipt the transform is set
			// straight from the message; PUN serializes only the components the view observes and
			// moves the transform only through an observed component.
			foreach (var o in view.gameObject.GetComponents<IPunObservable>()) o.OnPhotonSerializeView(stream, new PhotonMessageInfo { sender = player, photonView = view });
			var data = new JsonArray();
			foreach (var d in stream.data) data.Add(Arg(d));
			Send(new JsonObject { ["op"] = "sync", ["view"] = view.viewID, ["pos"] = Vec(view.transform.position), ["rot"] = Rot(view.transform.rotation), ["data"] = data });
		}
	}

	static void Handle(JsonObject m)
	{
		string ev = (string)m["ev"] ?? (string)m["op"];
		switch (ev)
		{
			case "connected":
				connected = true;
				ping = (int)(DateTime.UtcNow - helloSent).TotalMilliseconds;
				EngineLoop.Broadcast("OnConnectedToMaster");
				break;
			case "connectFailed":
				EngineLoop.Broadcast("OnFailedToConnectToPhoton", (object)"no server");
				break;
			case "disconnected":
				bool wasConnected = connected;
				connected = false;
				writer = null;
				if (inRoom) LeftRoom();
				if (wasConnected) EngineLoop.Broadcast("OnDisconnectedFromPhoton");
				break;
			case "joinRandomFailed":
				EngineLoop.Broadcast("OnPhotonRandomJoinFailed", (object)new object[] { 32760, "No match found" });
				break;
			case "joinFailed":
				EngineLoop.Broadcast("OnPhotonJoinRoomFailed", (object)new object[] { 32758, "Game does not exist or is closed or full" });
				break;
			case "createFailed":
				EngineLoop.Broadcast("OnPhotonCreateRoomFailed", (object)new object[] { 32766, "A game with that name exists already" });
				break;
			case "joined":
				player.ID = (int)m["actor"];
				lastViewId = 0;
				playerList = m["players"].AsArray().Select(p => (int)p["actor"] == player.ID ? player
					: new PhotonPlayer { ID = (int)p["actor"], NickName = (string)p["name"] }).ToArray();
				room = new Room { Name = (string)m["room"], MaxPlayers = (int)m["max"] };
				EngineLoop.Broadcast("OnJoinedRoom");
				break;
			case "left":
				LeftRoom();
				break;
			case "playerJoined":
				var joined = new PhotonPlayer { ID = (int)m["actor"], NickName = (string)m["name"] };
				playerList = playerList.Append(joined).ToArray();
				EngineLoop.Broadcast("OnPhotonPlayerConnected", joined);
				break;
			case "playerLeft":
				var gone = Player((int)m["actor"]);
				if (gone == null) break;
				playerList = playerList.Where(p => p != gone).ToArray();
				foreach (var view in instantiated.Where(v => v && v.owner == gone).ToList())
				{
					instantiated.Remove(view);
					UnityEngine.Object.Destroy(view.gameObject);
				}
				EngineLoop.Broadcast("OnPhotonPlayerDisconnected", gone);
				break;
			case "instantiate":
				if (!inRoom) break;
				Spawn((string)m["prefab"], ToVec(m["pos"]), ToRot(m["rot"]), (int)m["view"], Player((int)m["sender"]));
				break;
			case "rpc":
			case "sync":
				if (!inRoom) break;
				var target = View((int)m["view"]);
				if (target == null) { if (ev == "rpc") waiting.Add(m); break; }
				if (ev == "rpc")
				{
					target.Execute((string)m["method"], m["args"].AsArray().Select(Unarg).ToArray());
					break;
				}
				target.transform.position = ToVec(m["pos"]);
				target.transform.rotation = ToRot(m["rot"]);
				var stream = new PhotonStream { isWriting = false };
				stream.data.AddRange(m["data"].AsArray().Select(Unarg));
				foreach (var o in target.gameObject.GetComponents<IPunObservable>())
					o.OnPhotonSerializeView(stream, new PhotonMessageInfo { sender = Player((int)m["sender"]), photonView = target });
				break;
		}
	}
}
