using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;
using UnityEngine.UI;

/// <summary>
/// Drives the main menu panels, the version label and the mute icon, using the network manager cast
/// to NetworkManagerMK.
/// </summary>
public class MainMenu : MonoBehaviour
{
    NetworkManagerMK room;

    [Header("UI")]
    [SerializeField] GameObject landingPagePanel = null;
    [SerializeField] GameObject chooseNamePagePanel = null;
    [SerializeField] GameObject optionsMenuPanel = null;
    [SerializeField] TMP_Text versionText = null;
    [SerializeField] Image muteButtonImage = null;

    private NetworkManagerMK Room
    {
        get
        {
            if (room != null)
            {
                return room;
            }
            // Caches the cast; if the singleton is not a NetworkManagerMK this stays null and is
            // retried on every access.
            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }

    // Start is called before the first frame update
    public void Start()
    {
        versionText.text = Room.VersionText;
        // fetch resources for mute button depending on mute settings
        int muted = PlayerPrefs.GetInt("Menu Muted");
        // GetInt returns 0 for a missing key, so the unmuted icon is the default; a negative value
        // leaves the sprite unchanged.
        if(muted > 0)
        {
            muteButtonImage.sprite = Resources.Load<Sprite>("UI/Icons/mute");
        }
        else if(muted == 0)
        {
            muteButtonImage.sprite = Resources.Load<Sprite>("UI/Icons/unmute");
        }
    }

    //HOSTING AND JOINING A LOBBY
    //host a lobby
    public void HostLobby()
    {
        Room.StartHost();

        landingPagePanel.SetActive(false);
    }

    // disable stuff for new game menu
    public void DisableStuffForNewGame()
    {
        landingPagePanel.SetActive(false);
        chooseNamePagePanel.SetActive(false);    
    }

    // Re-enable stuff for main menu
    public void EnableMenuStuff()
    {
        landingPagePanel.SetActive(true);
        chooseNamePagePanel.SetActive(false);
    }

    //switch from main menu to options menu
    public void MainToOptionsMenu()
    {
        landingPagePanel.SetActive(false);
        optionsMenuPanel.SetActive(true);
    }

    //switch from options menu to main menu
    public void OptionsToMainMenu()
    {
        optionsMenuPanel.SetActive(false);
        landingPagePanel.SetActive(true);
    }

    //SET THE MUTE ICON ON THE MENU SCREEN
    // function to toggle the "mute button's icon between mute and unmute"
    public void SetMuteImage()
    {
        // Relies on the loaded asset's name being "mute"; any other sprite, including unmute,
        // switches to mute.
        if(muteButtonImage.sprite.name == "mute")
        {
            muteButtonImage.sprite = Resources.Load<Sprite>("UI/Icons/unmute");
        }
        else
        {
            muteButtonImage.sprite = Resources.Load<Sprite>("UI/Icons/mute");
        }
    }
}
