using TMPro;
using UnityEngine;
using UnityEngine.UI;

//using player prefs to make it so you dont have to re-enter name every time

public class PlayerNameInput : MonoBehaviour
{
    //takes a string and puts it into the text box
    [Header("UI")]
    [SerializeField] private TMP_InputField nameInput = null;
    [SerializeField] private Button continueButton = null;

    public static string displayName { get; private set; }

    // Start is called before the first frame update
    public void Start()
    {
        //on load if there is a name put in the box
        nameInput.text = PlayerPrefs.GetString("PlayerName");
        //make interactable based on if there is someting in the name field
        continueButton.interactable = !string.IsNullOrEmpty(nameInput.text) && nameInput.text.Length <= 15;
    }

    /// <summary>
    /// Saves the name even when it is empty or too long; only the button is disabled.
    /// </summary>
    public void SetPlayerName(string name)
    {
        //make the button only interactable if theres a valid character in the text input
        continueButton.interactable = !string.IsNullOrEmpty(name) && name.Length <= 15;

        // displayName stays unset until this runs; Start only fills the box.
        displayName = name;

        PlayerPrefs.SetString("PlayerName", displayName);
    }
}
