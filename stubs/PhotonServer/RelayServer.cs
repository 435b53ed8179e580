// Stand-in for the networking service's cloud (the Photon servers): rooms by name with a maximum
// player count, open and visible flags, join random / create / join by name / leave, actor numbers in
// join order, and relaying of RPCs, instantiations and view updates between the phones of a room.
// A dropped connection is a leave. One JSON object a line over TCP, on loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

public class RelayServer
{
	class Client
	{
		public StreamWriter writer;
		public string name;
		public int actor;
		public Room room;
	}

	class Room
	{
		public string name;
		public int max, nextActor = 1;
		public bool open = true, visible = true;
		public readonly List<Client> clients = new List<Client>();
	}

	readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	readonly object gate = new object();
	TcpListener listener;
	int roomCount;

	public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

	public static void Main(string[] args)
	{
		int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 5055;
		var server = new RelayServer();
		server.Start(port);
		Console.WriteLine("relay server listening on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Listens on loopback; port 0 takes a free one.</summary>
	public void Start(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				TcpClient tcp;
				try { tcp = listener.AcceptTcpClient(); } catch (Exception) { return; }
				new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop() => listener.Stop();

	void Serve(TcpClient tcp)
	{
		var client = new Client { writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
		var reader = new StreamReader(tcp.GetStream());
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
				lock (gate) Handle(client, JsonNode.Parse(line).AsObject());
		}
		catch (IOException) { }
		lock (gate) Leave(client);
		tcp.Close();
	}

	static void Send(Client c, JsonObject message)
	{
		try { c.writer.WriteLine(message.ToJsonString()); } catch (Exception) { }
	}

	void Handle(Client c, JsonObject m)
	{
		switch ((string)m["op"])
		{
			case "hello":
				c.name = (string)m["name"];
				Send(c, new JsonObject { ["ev"] = "connected" });
				break;
			case "name":
				c.name = (string)m["name"];
				break;
			case "joinRandom":
				var free = rooms.Values.FirstOrDefault(r => r.open && r.visible && r.clients.Count < r.max);
				if (free != null) Join(c, free);
				else Send(c, new JsonObject { ["ev"] = "joinRandomFailed" });
				break;
			case "create":
				string name = (string)m["room"];
				if (string.IsNullOrEmpty(name)) name = "room" + ++roomCount;
				if (rooms.ContainsKey(name)) { Send(c, new JsonObject { ["ev"] = "createFailed" }); break; }
				// A max of 0 lets no one but the creator in, since a join needs clients.Count <
				// max; the Photon servers take 0 as no limit.
				rooms[name] = new Room { name = name, max = (int)m["max"] };
				Join(c, rooms[name]);
				break;
			case "join":
				if (rooms.TryGetValue((string)m["room"] ?? "", out var room) && room.open && room.clients.Count < room.max) Join(c, room);
				else Send(c, new JsonObject { ["ev"] = "joinFailed" });
				break;
			case "leave":
				Leave(c);
				Send(c, new JsonObject { ["ev"] = "left" });
				break;
			case "props":
				if (c.room == null) break;
				// The new flags are kept here only and not passed to the other players of the
				// room, whose Room objects keep the old values; the Photon servers send property
				// changes to the room.
				c.room.open = (bool)m["open"];
				c.room.visible = (bool)m["visible"];
				break;
			default: // rpc, instantiate, sync: relayed to the room
				if (c.room == null) break;
				m["sender"] = c.actor;
				string target = (string)m["target"] ?? "Others";
				int master = c.room.clients.Min(x => x.actor);
				foreach (var other in c.room.clients.ToList())
					if (target == "All" || (target == "Others" && other != c) || (target == "MasterClient" && other.actor == master))
						Send(other, m);
				break;
		}
	}

	void Join(Client c, Room room)
	{
		c.room = room;
		c.actor = room.nextActor++;
		foreach (var other in room.clients)
			Send(other, new JsonObject { ["ev"] = "playerJoined", ["actor"] = c.actor, ["name"] = c.name });
		room.clients.Add(c);
		var players = new JsonArray();
		foreach (var p in room.clients) players.Add(new JsonObject { ["actor"] = p.actor, ["name"] = p.name });
		Send(c, new JsonObject { ["ev"] = "joined", ["room"] = room.name, ["max"] = room.max, ["actor"] = c.actor, ["players"] = players });
	}

	void Leave(Client c)
	{
		var room = c.room;
		if (room == null) return;
		c.room = null;
		room.clients.Remove(c);
		foreach (var other in room.clients)
			Send(other, new JsonObject { ["ev"] = "playerLeft", ["actor"] = c.actor });
		if (room.clients.Count == 0) rooms.Remove(room.name);
	}
}
