/*
 * Wraps the Photon connection flow. LoginToMaster connects and remembers the name, and the
 * master-server callback then applies it and loads the Lobby scene. Joining a lobby loads its
 * matching lobby scene, and joining a room loads the game scene chosen by whether this instance
 * created an AI table.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkManager : MonoBehaviour
{
    public bool debugMode;
    /// <summary>
    /// Once CreateAIRoom sets this, every later room join through this instance loads the AI game
    /// scene.
    /// </summary>
    bool createdAITable = false;

    TypedLobby holdemLobby = new TypedLobby("holdemLobby", LobbyType.SqlLobby);
    TypedLobby aiLobby = new TypedLobby("aiLobby", LobbyType.SqlLobby);
    string playerName = string.Empty;

    void Start()
    {

    }

    void OnGUI()
    {
        if (debugMode)
            GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
    }

    public void LoginToMaster(string username)
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
        // The name is applied to Photon only in OnConnectedToMaster, so room names built from
        // PhotonNetwork.playerName depend on that callback having run.
        playerName = username;
    }

    public void JoinHoldemLobby()
    {
        PhotonNetwork.JoinLobby(holdemLobby);
    }

    public void JoinAILobby()
    {
        PhotonNetwork.JoinLobby(aiLobby);
    }

    public void CreateRoom()
    {
        var roomName = PhotonNetwork.playerName + "'s table";
        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = 5, PublishUserId = true };
        PhotonNetwork.CreateRoom(roomName, roomOptions, holdemLobby);
    }

    public void JoinRandomRoom()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public void CreateAIRoom()
    {
        var roomName = PhotonNetwork.playerName + " AI table";
        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = 5 };
        PhotonNetwork.CreateRoom(roomName, roomOptions, aiLobby);
        createdAITable = true;
    }

    void OnConnectedToMaster()
    {
        PhotonNetwork.playerName = playerName;
        SceneManager.LoadScene("Lobby");
    }

    void OnJoinedLobby()
    {
        if (PhotonNetwork.lobby == holdemLobby)
            SceneManager.LoadScene("Holdem Lobby");
        else if (PhotonNetwork.lobby == aiLobby)
            SceneManager.LoadScene("AI Lobby");
    }

    void OnJoinedRoom()
    {
        if (createdAITable)
            PhotonNetwork.LoadLevel("AI Game");
        else
            PhotonNetwork.LoadLevel("Holdem Game");
    }
}
