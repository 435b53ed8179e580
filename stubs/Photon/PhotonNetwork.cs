// Stand-in for the networking service's client (PUN's PhotonNetwork). Not connected until the lobby
// connects to the relay server (stubs/PhotonServer).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Room
{
	public string Name;
	public int MaxPlayers;
	public bool IsOpen = true;
	public bool IsVisible = true;
	public int PlayerCount => PhotonNetwork.playerList.Length;
}

public static class PhotonNetwork
{
	public static bool connected;
	public static PhotonPlayer player = new PhotonPlayer { ID = 1, NickName = "", IsLocal = true };
	public static PhotonPlayer[] playerList = new PhotonPlayer[0];
	public static Room room;
	public static IPunPrefabPool PrefabPool;

	public static string playerName { get => player.NickName; set => player.NickName = value; }
	public static PhotonPlayer masterClient => playerList.OrderBy(p => p.ID).FirstOrDefault();
	public static bool isMasterClient => masterClient == player;
	public static int GetPing() => 0;

	internal static bool IsLocal(PhotonPlayer owner) => owner == null || owner == player;

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		var go = PrefabPool.Instantiate(prefabName, position, rotation);
		go.GetPhotonView().owner = player;
		return go;
	}

	public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

	public static void LeaveRoom(bool becomeInactive = true)
	{
		room = null;
		EngineLoop.Broadcast("OnLeftRoom");
	}

	internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (target != PhotonTargets.Others) view.Execute(methodName, parameters);
	}
}
