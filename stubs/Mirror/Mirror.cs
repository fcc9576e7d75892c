// Stand-in for the Mirror networking library. One process holds the server and its clients:
// commands and RPCs are plain method calls, the attributes only mark, and after each frame a
// sync pass calls the SyncVar hooks of every spawned behaviour whose fields changed. Another
// machine's connection is made by the server side (NetworkServer.ConnectRemote).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SceneAttribute : Attribute { }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        public bool isOwned => connectionToClient != null && connectionToClient.isLocalClient;
        internal readonly Dictionary<(NetworkBehaviour, FieldInfo), object> seen = new Dictionary<(NetworkBehaviour, FieldInfo), object>();
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponentInParent<NetworkIdentity>();
        public bool isOwned => netIdentity != null && netIdentity.isOwned;
        public NetworkConnectionToClient connectionToClient => netIdentity?.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartAuthority() { }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;
        /// <summary>
        /// Only sets the trigger on the local Animator. Mirror's NetworkAnimator also sends the
        /// trigger across the connection to the other side.
        /// </summary>
        public void SetTrigger(string triggerName) => animator.SetTrigger(triggerName);
    }

    public class NetworkConnectionToClient
    {
        public int connectionId { get; }
        public NetworkIdentity identity { get; internal set; }
        internal bool isLocalClient;
        internal bool disconnected;

        internal NetworkConnectionToClient(int connectionId, bool isLocalClient)
        {
            this.connectionId = connectionId;
            this.isLocalClient = isLocalClient;
        }

        public void Disconnect()
        {
            if (disconnected) return;
            disconnected = true;
            NetworkServer.connections.Remove(connectionId);
            if (NetworkServer.active) NetworkManager.singleton?.OnServerDisconnect(this);
            if (isLocalClient) NetworkClient.Disconnected();
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; private set; }
        public static bool activeHost { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        internal static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();
        static readonly Dictionary<Type, List<(FieldInfo field, MethodInfo hook)>> syncVars = new Dictionary<Type, List<(FieldInfo, MethodInfo)>>();
        static uint nextNetId = 1;
        static int nextConnectionId;

        static NetworkServer() => Engine.AfterFrame += SyncPass;

        internal static void Listen() => active = true;

        internal static NetworkConnectionToClient AddConnection(bool isLocalClient)
        {
            var conn = new NetworkConnectionToClient(nextConnectionId++, isLocalClient);
            connections[conn.connectionId] = conn;
            return conn;
        }

        /// <summary>The host's part: another machine connects and asks for its player.</summary>
        public static NetworkConnectionToClient ConnectRemote()
        {
            NetworkConnectionToClient conn = AddConnection(false);
            NetworkManager.singleton.OnServerConnect(conn);
            if (!conn.disconnected) NetworkManager.singleton.OnServerAddPlayer(conn);
            return conn;
        }

        static List<NetworkBehaviour> Behaviours(NetworkIdentity identity) => identity.GetComponentsInChildren<NetworkBehaviour>().ToList();

        /// <summary>
        /// This stub spawns whether or not NetworkServer.active is set. Mirror logs an error and
        /// spawns nothing while the server is not active.
        /// </summary>
        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("NetworkServer.Spawn: " + obj.name + " has no NetworkIdentity");
                return;
            }
            if (identity.netId > 0) return;
            identity.netId = nextNetId++;
            if (ownerConnection != null) identity.connectionToClient = ownerConnection;
            spawned.Add(identity);
            foreach (NetworkBehaviour b in Behaviours(identity)) b.OnStartServer();
            if (NetworkClient.active)
            {
                foreach (NetworkBehaviour b in Behaviours(identity)) b.OnStartClient();
            }
            if (identity.isOwned)
            {
                foreach (NetworkBehaviour b in Behaviours(identity)) b.OnStartAuthority();
            }
        }

        /// <summary>Spawns the network objects of the active scene.</summary>
        internal static void SpawnObjects()
        {
            foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (identity.gameObject.scene.name == SceneManager.GetActiveScene().name) Spawn(identity.gameObject);
            }
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null && spawned.Remove(identity))
            {
                if (NetworkClient.active)
                {
                    foreach (NetworkBehaviour b in Behaviours(identity)) b.OnStopClient();
                }
                if (identity.connectionToClient?.identity == identity) identity.connectionToClient.identity = null;
            }
            UnityEngine.Object.Destroy(obj);
        }

        /// <summary>
        /// This goes straight to replacing, so a connection that already has a player gets the new
        /// one. Mirror's AddPlayerForConnection returns false in that case and keeps the old
        /// player.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player) => ReplacePlayerForConnection(conn, player);

        public static bool ReplacePlayerForConnection(NetworkConnectionToClient conn, GameObject player, bool keepAuthority = false)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (conn.identity != null && !keepAuthority) conn.identity.connectionToClient = null;
            conn.identity = identity;
            identity.connectionToClient = conn;
            Spawn(player, conn);
            // Returns true whenever it gets this far. Mirror returns false when the player object
            // has no NetworkIdentity, while this stub uses the identity above without checking it.
            return true;
        }

        internal static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            if (conn.identity != null) Destroy(conn.identity.gameObject);
        }

        public static void Shutdown()
        {
            active = false;
            activeHost = false;
            connections.Clear();
            spawned.Clear();
        }

        static List<(FieldInfo field, MethodInfo hook)> SyncVarsOf(Type type)
        {
            if (syncVars.TryGetValue(type, out var found)) return found;
            found = new List<(FieldInfo, MethodInfo)>();
            for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    SyncVarAttribute attr = f.GetCustomAttribute<SyncVarAttribute>();
                    if (attr == null) continue;
                    MethodInfo hook = attr.hook == null ? null : t.GetMethod(attr.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    found.Add((f, hook));
                }
            }
            return syncVars[type] = found;
        }

        /// <summary>Compares each spawned behaviour's SyncVars with the values seen last and calls the hooks with (old, new).</summary>
        static void SyncPass()
        {
            foreach (NetworkIdentity identity in spawned.ToList())
            {
                if (identity == null) continue;
                foreach (NetworkBehaviour b in Behaviours(identity))
                {
                    foreach (var (field, hook) in SyncVarsOf(b.GetType()))
                    {
                        object now = field.GetValue(b);
                        object last = identity.seen.TryGetValue((b, field), out object v) ? v
                            : field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null;
                        if (Equals(now, last)) continue;
                        identity.seen[(b, field)] = now;
                        try { hook?.Invoke(b, new[] { last, now }); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    }
                }
            }
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        internal static NetworkConnectionToClient connection;
        static readonly List<GameObject> prefabs = new List<GameObject>();

        public static void RegisterPrefab(GameObject prefab)
        {
            if (!prefabs.Contains(prefab)) prefabs.Add(prefab);
        }

        internal static void Disconnected()
        {
            active = false;
            connection = null;
            NetworkManager.singleton?.OnClientDisconnect();
        }

        public static void Shutdown()
        {
            active = false;
            connection = null;
            prefabs.Clear();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        string changingToScene;

        public int numPlayers => NetworkServer.connections.Values.Count(c => c.identity != null);

        public virtual void Awake()
        {
            if (singleton != null && singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>Forgets the manager and stops the server and client: a fresh start.</summary>
        public static void ResetStatics()
        {
            singleton = null;
            NetworkServer.Shutdown();
            NetworkClient.Shutdown();
        }

        public void StartServer()
        {
            NetworkServer.Listen();
            OnStartServer();
            NetworkServer.SpawnObjects();
        }

        public void StartHost()
        {
            StartServer();
            NetworkServer.activeHost = true;
            ConnectLocalClient();
        }

        public void StartClient()
        {
            // Only a server in this same process can be reached. Any other address, or no active
            // server, disconnects at once with a warning. Mirror instead connects through its
            // transport and reports a failure later.
            bool local = networkAddress == "localhost" || networkAddress == "127.0.0.1" || networkAddress == "::1";
            if (!local || !NetworkServer.active)
            {
                NetworkClient.active = true;
                OnStartClient();
                Debug.LogWarning("Client could not connect to " + networkAddress);
                NetworkClient.Disconnected();
                return;
            }
            ConnectLocalClient();
        }

        void ConnectLocalClient()
        {
            NetworkClient.active = true;
            OnStartClient();
            foreach (NetworkIdentity identity in NetworkServer.spawned.ToList())
            {
                foreach (NetworkBehaviour b in identity.GetComponentsInChildren<NetworkBehaviour>()) b.OnStartClient();
            }
            NetworkClient.connection = NetworkServer.AddConnection(true);
            OnServerConnect(NetworkClient.connection);
            if (!NetworkClient.connection.disconnected) OnClientConnect();
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        /// <summary>
        /// The body is empty in this stub. Mirror's default instantiates playerPrefab at a start
        /// position and adds it as the connection's player.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn) { }
        public virtual void OnClientDisconnect() { }

        /// <summary>The client asks the server for its player.</summary>
        public virtual void OnClientConnect()
        {
            OnServerAddPlayer(NetworkClient.connection);
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            changingToScene = newSceneName;
            SceneManager.LoadScene(newSceneName);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (changingToScene == null || this == null) return;
            string sceneName = changingToScene;
            changingToScene = null;
            NetworkServer.SpawnObjects();
            OnServerSceneChanged(sceneName);
            OnClientSceneChanged();
        }

        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientSceneChanged() { }

        public virtual void OnApplicationQuit()
        {
            if (NetworkServer.active) OnStopServer();
            NetworkServer.Shutdown();
            NetworkClient.Shutdown();
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        public void WriteInt(int value)
        {
            Span<byte> bytes = stackalloc byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
            stream.Write(bytes);
        }

        public void WriteFloat(float value) => WriteInt(BitConverter.SingleToInt32Bits(value));
        public byte[] ToArray() => stream.ToArray();
    }

    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;
        public NetworkReader(byte[] bytes) { buffer = bytes; }

        public int ReadInt()
        {
            if (position + 4 > buffer.Length) throw new EndOfStreamException("ReadInt out of range");
            int value = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(position, 4));
            position += 4;
            return value;
        }

        public float ReadFloat() => BitConverter.Int32BitsToSingle(ReadInt());
    }
}
