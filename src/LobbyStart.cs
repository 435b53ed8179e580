using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start of online play in newCS2: the player's name, then play (a random room of up to 5, a new
/// one when none is open), create a room for a number of players, or join a created room by its name.
/// On joining, the game scene loads. Without the service, back to the menu and its no-internet panel.
/// </summary>
public class LobbyStart : Photon.PunBehaviour
{
	public InputField nameField;
	public InputField roomNameField;
	public Slider maxPlayersSlider;
	public Text statusText;
	public string gameScene;

	int roomType;
	bool isJoiningByName;

	public void PlayPressed()
	{
		roomType = 1;
		Connect();
	}

	public void CreatePressed()
	{
		roomType = 2;
		isJoiningByName = false;
		Connect();
	}

	public void JoinPressed()
	{
		roomType = 2;
		isJoiningByName = true;
		Connect();
	}

	public void BackPressed()
	{
		SceneManager.LoadScene("baseScene");
	}

	void Connect()
	{
		PhotonNetwork.playerName = nameField.text == "" ? "Player" : nameField.text;
		statusText.text = "Connecting...";
		if (PhotonNetwork.connected)
		{
			OnConnectedToMaster();
		}
		else
		{
			PhotonNetwork.ConnectUsingSettings(Application.version);
		}
	}

	public override void OnConnectedToMaster()
	{
		if (roomType == 1)
		{
			PhotonNetwork.JoinRandomRoom();
		}
		else if (isJoiningByName)
		{
			PhotonNetwork.JoinRoom(roomNameField.text);
		}
		else
		{
			PhotonNetwork.CreateRoom(roomNameField.text, new RoomOptions { MaxPlayers = (byte)maxPlayersSlider.value }, TypedLobby.Default);
		}
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 5 }, TypedLobby.Default);
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		statusText.text = "No open room by that name";
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		statusText.text = "A room by that name exists";
	}

	public override void OnJoinedRoom()
	{
		PlayerPrefs.SetInt("room_type", roomType);
		PlayerPrefs.SetInt("maxPlayers", PhotonNetwork.room.MaxPlayers);
		PhotonNetwork.LoadLevel(gameScene);
	}

	public override void OnFailedToConnectToPhoton(object cause)
	{
		PlayerPrefs.SetInt("no_internet", 1);
		SceneManager.LoadScene("baseScene");
	}
}
