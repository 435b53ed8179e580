// Stand-in for the networking service's classic client API (PUN): views, players, streams, the RPC
// attribute and the script base classes with their callbacks. PhotonNetwork.cs holds the client.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonPlayer
{
	public int ID;
	public string NickName;
	public override string ToString() => NickName;
}

public class PhotonStream
{
	internal readonly List<object> data = new List<object>();
	int read;
	public bool isWriting { get; internal set; }
	public void SendNext(object obj) => data.Add(obj);
	public object ReceiveNext() => data[read++];
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;
}

public class PhotonView : Photon.MonoBehaviour
{
	public int viewID;
	public PhotonPlayer owner;
	public bool isMine => PhotonNetwork.IsLocal(owner);

	/// <summary>Runs a [PunRPC] method of that name on every script of this object, on the targets.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
		PhotonNetwork.SendRpc(this, methodName, target, parameters);

	internal void Execute(string methodName, object[] parameters)
	{
		bool found = false;
		foreach (var script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			for (var t = script.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(PunRPC), false) && x.GetParameters().Length == parameters.Length);
				if (m == null) continue;
				found = true;
				EngineLoop.Call(script, methodName, parameters);
				break;
			}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute");
	}
}

public static class PhotonViewExtensions
{
	public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
}

public static class SceneManagerHelper
{
	public static string ActiveSceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnFailedToConnectToPhoton(object cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnLeftRoom() { }
	}
}
