/*
 * Sends the entered text to a lobby-finder web service and starts a Mirror client toward the first
 * lobby's IP, or toward the text itself when no lobby is found. The buttons stay disabled during
 * the attempt until the network manager's static connect or disconnect event fires. Those handlers
 * are subscribed only while this object is enabled. A successful connect hides this panel and the
 * landing page.
 */
using Mirror;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class JoinLobbyMenu : MonoBehaviour
{
    private NetworkManagerMK room;

    [Header("UI")]

    [SerializeField] private GameObject landingPagePanel = null;
    [SerializeField] private TMP_InputField ipAddressField = null;
    [SerializeField] private Button joinButton = null;
    [SerializeField] private Button backButton = null;
    [SerializeField] private string lobbyFindUrl = "https://lobbies.example/tmc/lobbyfind/";

    /// <summary>
    /// Caches Mirror's singleton on first use; the as-cast gives null if it is not a
    /// NetworkManagerMK.
    /// </summary>
    private NetworkManagerMK Room
    {
        get
        {
            if (room != null) { return room; }

            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }

    /// <summary>
    /// The value "NULL" marks that no lobby was found; getLobbyIP overwrites it only on success.
    /// </summary>
    private string joinIP = "NULL";
    private void OnEnable()
    {
        // Falls back to localhost when no address has been saved.
        if (PlayerPrefs.GetString("ipAddress") != "")
        {
            ipAddressField.text = PlayerPrefs.GetString("ipAddress");
        }
        else
        {
            ipAddressField.text = "localhost";
        }

        NetworkManagerMK.OnClientConnected += HandleClientConnected;
        NetworkManagerMK.OnClientDisconnected += HandleClientDisconnected;
    }

    private void OnDisable()
    {
        NetworkManagerMK.OnClientConnected -= HandleClientConnected;
        NetworkManagerMK.OnClientDisconnected -= HandleClientDisconnected;
    }

    public void JoinLobby()
    {
        StartCoroutine(WaitForIP());
    }

    IEnumerator WaitForIP()
    {
        joinButton.interactable = false;
        backButton.interactable = false;
        // Reset before each lookup so a previous result is not reused.
        joinIP = "NULL";
        yield return getLobbyIP(ipAddressField.text);

    

        // The lookup failed or returned no lobbies, so the typed text is used as a direct address
        // and is not saved.
        if (joinIP == "NULL")
        {
            Room.networkAddress = ipAddressField.text;
            Room.StartClient();
            yield break;
        }
        // Only text that resolved through the lobby service is remembered for next time.
        PlayerPrefs.SetString("ipAddress", ipAddressField.text);
        PlayerPrefs.Save();
        Room.networkAddress = joinIP;
        Room.StartClient();
    }

    IEnumerator getLobbyIP(string code)
    {
        string url = lobbyFindUrl + code;
        using (UnityWebRequest webRequest = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET))
        {
            // Download handler to handle the response
            webRequest.downloadHandler = new DownloadHandlerBuffer();

            yield return webRequest.SendWebRequest();
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("<color=red>Error during GET request: " + webRequest.error + "</color>");
            }
            else
            {
                Debug.Log(string.Format("<color=green>GET Request Successful!</color> Status Code: {0}", webRequest.responseCode));

                JArray lobbies = JArray.Parse(webRequest.downloadHandler.text);
                // An empty array leaves joinIP at "NULL".
                if (lobbies.Count <= 0) { yield break; }
                else
                {
                    // Takes the ip field of the first lobby; later entries are ignored.
                    joinIP = (string)lobbies[0]["ip"];
                }
            }
        }
    }

    private void HandleClientConnected()
    {
        joinButton.interactable = true;
        backButton.interactable = true;
        gameObject.SetActive(false);
        landingPagePanel.SetActive(false);
    }

    private void HandleClientDisconnected()
    {
        joinButton.interactable = true;
        backButton.interactable = true;
    }
}
