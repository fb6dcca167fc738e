// Stand-in for the Photon cloud and PUN classic: several Worlds (devices) in one process share
// its rooms; what one sends reaches the others' copies at once, and callbacks come on a later frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public class PunRPC : System.Attribute { }

public enum PhotonTargets { All, AllBuffered }

public enum LobbyType { Default, SqlLobby }

public enum ClientState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined }

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool PublishUserId;
}

public class PhotonPlayer
{
    public string NickName = "";
    public int ID = -1;
    internal World world;

    public static PhotonPlayer Find(int id)
    {
        Room room = PhotonNetwork.room;
        return room == null ? null : room.players.FirstOrDefault(p => p.ID == id);
    }
}

public class Room
{
    public string Name;
    public byte MaxPlayers;
    public int PlayerCount { get { return players.Count; } }
    internal string lobbyName;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<PunEvent> buffer = new List<PunEvent>();
    internal int nextActor = 1, nextViewId = 1001;
}

// Not PUN API: the Photon cloud that the Worlds of one host share.
public class PhotonCloud
{
    internal readonly List<Room> rooms = new List<Room>();
}

internal class PunEvent
{
    internal int actor, viewId, ownerId;
    internal string prefab, method;
    internal Vector3 position;
    internal object[] args;
}

// Not PUN API: the PUN client of one World.
internal class PhotonClient
{
    readonly World world;
    internal readonly PhotonPlayer player = new PhotonPlayer();
    internal Room room;
    internal TypedLobby lobby;
    internal ClientState state = ClientState.PeerCreated;
    internal bool ready; // the game scene is built since joining the room

    internal readonly PhotonCloud cloud;

    internal PhotonClient(World world, PhotonCloud cloud) { this.world = world; this.cloud = cloud; player.world = world; }

    internal void Callback(string name, params object[] args)
    {
        world.callbacks.Add(new KeyValuePair<string, object[]>(name, args));
    }

    internal void Join(Room r)
    {
        room = r;
        ready = false;
        player.ID = r.nextActor++;
        r.players.Add(player);
        state = ClientState.Joined;
        Callback("OnJoinedRoom");
    }

    internal void SceneLoaded()
    {
        if (room == null || ready) return;
        ready = true;
        foreach (PunEvent e in room.buffer.ToArray()) Deliver(e);
    }

    // Carries out an event in this World: makes the object or calls the RPC.
    internal GameObject Deliver(PunEvent e)
    {
        if (!ready && room != null) return null;
        GameObject made = null;
        world.Enter(() =>
        {
            if (!world.ticking) world.AwakeAndStart(); // it arrives on a later frame there, after new objects start
            if (e.prefab != null)
            {
                made = Object.Instantiate(PhotonNetwork.prefabs[e.prefab]);
                made.transform.position = e.position;
                PhotonView view = made.GetComponent<PhotonView>();
                view.viewID = e.viewId;
                view.ownerId = e.ownerId;
                view.instantiated = true;
                return;
            }
            PhotonView target = world.AllObjects().Select(go => go.GetComponent<PhotonView>())
                .FirstOrDefault(v => v != null && v.viewID == e.viewId);
            if (target == null) return;
            foreach (Component c in target.gameObject.components.ToArray())
            {
                MethodInfo m = World.FindMethod(c.GetType(), e.method, e.args.Length);
                if (m == null || m.GetCustomAttribute<PunRPC>() == null) continue;
                try { m.Invoke(c, e.args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        });
        return made;
    }

    // Sends an event to the Worlds of the room, this one first; outside a room only to this one.
    internal GameObject Send(PunEvent e, bool buffered, bool targeted = false, PhotonPlayer only = null)
    {
        if (room == null) return Deliver(e);
        if (buffered) room.buffer.Add(e);
        GameObject mine = null;
        foreach (PhotonPlayer p in new[] { player }.Concat(room.players.Where(p => p != player)).ToArray())
        {
            if (targeted && p != only) continue;
            GameObject made = p.world.photon.Deliver(e);
            if (p == player) mine = made;
        }
        return mine;
    }

    internal void Leave()
    {
        Room r = room;
        r.players.Remove(player);
        r.buffer.RemoveAll(e => e.actor == player.ID);
        foreach (World w in r.players.Select(p => p.world).Concat(new[] { world }))
            foreach (GameObject go in w.AllObjects().ToArray())
            {
                PhotonView view = go.GetComponent<PhotonView>();
                if (view != null && view.instantiated && view.ownerId == player.ID) go.DestroyNow();
            }
        foreach (PhotonPlayer p in r.players) p.world.photon.Callback("OnPhotonPlayerDisconnected", player);
        if (r.players.Count == 0) cloud.rooms.Remove(r);
        room = null;
        ready = false;
        player.ID = -1;
        state = ClientState.ConnectedToMaster;
        Callback("OnLeftRoom");
    }
}

public static class PhotonNetwork
{
    // Not PUN API: the prefabs that Instantiate makes, by name, registered by the host.
    public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    static PhotonClient Me { get { return World.Current.photon; } }

    public static string playerName { get { return Me.player.NickName; } set { Me.player.NickName = value; } }
    public static PhotonPlayer player { get { return Me.player; } }
    public static Room room { get { return Me.room; } }
    public static TypedLobby lobby { get { return Me.lobby; } }
    public static ClientState connectionStateDetailed { get { return Me.state; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        // The version is ignored, and the state becomes ConnectedToMaster at once, skipping the
        // connecting states that PUN passes through.
        Me.state = ClientState.ConnectedToMaster;
        Me.Callback("OnConnectedToMaster");
        return true;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        Me.lobby = typedLobby;
        Me.state = ClientState.JoinedLobby;
        Me.Callback("OnJoinedLobby");
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // A refused create only logs and returns false here. PUN classic also answers a refused
        // create with the OnPhotonCreateRoomFailed callback, which never comes in this stub.
        if (Me.room != null || Me.cloud.rooms.Any(r => r.Name == roomName))
        {
            Debug.LogError("CreateRoom failed: " + (Me.room != null ? "already in a room" : "a room named " + roomName + " exists"));
            return false;
        }
        var room = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers, lobbyName = typedLobby?.Name };
        Me.cloud.rooms.Add(room);
        Me.Join(room);
        return true;
    }

    public static bool JoinRandomRoom()
    {
        Room room = Me.cloud.rooms.FirstOrDefault(r => r.lobbyName == Me.lobby?.Name && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers));
        // When no room has space, PUN classic sends OnPhotonRandomJoinFailed, but this stub queues
        // no callback; only the log and the false return remain.
        if (Me.room != null || room == null)
        {
            Debug.Log("JoinRandomRoom failed: no room with space");
            return false;
        }
        Me.Join(room);
        return true;
    }

    public static bool LeaveRoom()
    {
        if (Me.room == null) return false;
        Me.Leave();
        return true;
    }

    public static void LoadLevel(string levelName) { SceneManager.LoadScene(levelName); }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        int viewId = Me.room != null ? Me.room.nextViewId++ : World.Current.nextSceneViewId++;
        var e = new PunEvent { actor = Me.player.ID, prefab = prefabName, position = position, viewId = viewId, ownerId = Me.player.ID };
        return Me.Send(e, true);
    }
}

public class PhotonView : Component
{
    public int viewID;
    public int ownerId;
    internal bool instantiated;

    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
    /// <summary>
    /// Only the owner id is compared, so scene views, whose owner is 0, are never mine here; in PUN
    /// classic the master client also counts as owning them.
    /// </summary>
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID; } }

    internal override void OnAdded()
    {
        if (gameObject.world != null) viewID = gameObject.world.nextSceneViewId++;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        World.Current.photon.Send(Event(methodName, parameters), target == PhotonTargets.AllBuffered);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        World.Current.photon.Send(Event(methodName, parameters), false, true, targetPlayer);
    }

    PunEvent Event(string methodName, object[] parameters)
    {
        return new PunEvent { actor = PhotonNetwork.player.ID, viewId = viewID, method = methodName, args = parameters };
    }
}
