/*
 * Shared enums, constants and interfaces for a Photon-based multiplayer setup. They cover
 * connection and server states, join, lobby and matchmaking modes, how transforms and rigidbodies
 * are synchronized, ownership, receiver groups and log levels, plus gizmo shapes for the editor.
 * IPunObservable lets a component serialize its state through a PhotonStream. IPunPrefabPool lets
 * a pool take over instantiating and destroying objects by prefab id.
 */
using UnityEngine;

public enum AuthModeOption {
	Auth = 0,
	AuthOnce = 1,
	AuthOnceWss = 2,
}

public enum ConnectionState {
	Disconnected = 0,
	Connecting = 1,
	Connected = 2,
	Disconnecting = 3,
	InitializingApplication = 4,
}

public static class EncryptionDataParameters {
	public const byte Mode = 0;
	public const byte Secret1 = 1;
	public const byte Secret2 = 2;
}

public enum EncryptionMode {
	PayloadEncryption = 0,
	DatagramEncryption = 10,
}

public interface IPunObservable {
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool {
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
	void Destroy(GameObject gameObject);
}

/// <summary>
/// A byte base type keeps each value within a single byte.
/// </summary>
public enum JoinMode : byte {
	Default = 0,
	CreateIfNotExists = 1,
	JoinOrRejoin = 2,
	RejoinOnly = 3,
}

internal enum JoinType {
	CreateRoom = 0,
	JoinRoom = 1,
	JoinRandomRoom = 2,
	JoinOrCreateRoom = 3,
}

public enum LobbyType : byte {
	Default = 0,
	SqlLobby = 2,
	AsyncRandomLobby = 3,
}

public enum MatchmakingMode : byte {
	FillRoom = 0,
	SerialMatching = 1,
	RandomMatching = 2,
}

public enum OnSerializeRigidBody {
	OnlyVelocity = 0,
	OnlyAngularVelocity = 1,
	All = 2,
}

public enum OnSerializeTransform {
	OnlyPosition = 0,
	OnlyRotation = 1,
	OnlyScale = 2,
	PositionAndRotation = 3,
	All = 4,
}

public enum OwnershipOption {
	Fixed = 0,
	Takeover = 1,
	Request = 2,
}

public enum PhotonLogLevel {
	ErrorsOnly = 0,
	Informational = 1,
	Full = 2,
}

/// <summary>
/// The Flags attribute makes values combinable bit masks: GameAndActor is Game (1) ORed with Actor
/// (2), which gives 3.
/// </summary>
[System.Flags]
public enum PropertyTypeFlag : byte {
	None = 0,
	Game = 1,
	Actor = 2,
	GameAndActor = 3,
}

public enum ReceiverGroup : byte {
	Others = 0,
	All = 1,
	MasterClient = 2,
}

public enum ServerConnection {
	MasterServer = 0,
	GameServer = 1,
	NameServer = 2,
}

public enum ViewSynchronization {
	Off = 0,
	ReliableDeltaCompressed = 1,
	Unreliable = 2,
	UnreliableOnChange = 3,
}

namespace ExitGames.Client.GUI {
	public enum GizmoType {
		WireSphere = 0,
		Sphere = 1,
		WireCube = 2,
		Cube = 3,
	}
}
