/*
 * Shows the current key bindings and mouse sensitivity on the options screen, lets the player
 * rebind one control at a time, and stores the result in PlayerPrefs. Start builds a fresh
 * PlayerControls, applies the saved overrides from "Rebinds" and fills every label. StartRebinding
 * runs an interactive rebind that ends in completeRebind, which redraws all labels and releases
 * the operation. Edits live only in playerControls and the slider until SaveSettings writes them.
 * ResetBindings and ClearUnsavedBindings roll them back to defaults or to the last save.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Mirror;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    //UI texts showing the current bindings
    [SerializeField] TMP_Text[] movementKeys = new TMP_Text[4];
    [SerializeField] TMP_Text interactKey;
    [SerializeField] TMP_Text fireKey;
    [SerializeField] TMP_Text dropKey;
    [SerializeField] TMP_Text pauseKey;
    [SerializeField] TMP_Text playerListKey;
    // mouse sensitivity text
    [SerializeField] TMP_Text sensText;

    // input system objects
    [SerializeField] PlayerControls playerControls;
    // object for the rebind operation in options menu
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;


    //UI slider
    [SerializeField] Slider senSlider;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces whatever instance was assigned in the inspector, so the saved overrides below
        // are applied to this new object.
        playerControls = new PlayerControls();
        // load binding overrides
        playerControls.LoadBindingOverridesFromJson(PlayerPrefs.GetString("Rebinds"));

        movementKeys[0].text = playerControls.Player.Move.GetBindingDisplayString(1);
        movementKeys[1].text = playerControls.Player.Move.GetBindingDisplayString(2);
        movementKeys[2].text = playerControls.Player.Move.GetBindingDisplayString(3);
        movementKeys[3].text = playerControls.Player.Move.GetBindingDisplayString(4);

        interactKey.text = playerControls.Player.Interact.GetBindingDisplayString();
        fireKey.text = playerControls.Player.Fire.GetBindingDisplayString();
        dropKey.text = playerControls.Player.DropItem.GetBindingDisplayString();
        pauseKey.text = playerControls.Player.GameMenu.GetBindingDisplayString();
        playerListKey.text = playerControls.Player.PlayerList.GetBindingDisplayString();

        //get game sensitivity
        if(PlayerPrefs.GetFloat("Sensitivity") != 0)
        {
            senSlider.value = PlayerPrefs.GetFloat("Sensitivity");
        }
        else
        {
            senSlider.value = 3;
        }

        sensText.text ="Sensitivity: " + senSlider.value.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void SaveSettings()
    {
        //when the save is done then save all keys picked to playerprefs
       //convert slider value to two decimal places
       PlayerPrefs.SetFloat("Sensitivity", (float)System.Math.Round(senSlider.value, 2));


        // seriaslize bind system dumps into one string
        PlayerPrefs.SetString("Rebinds", playerControls.SaveBindingOverridesAsJson());

        // Reads the key straight back, so the log shows the JSON that was actually stored.
        Debug.Log(PlayerPrefs.GetString("Rebinds"));
    }

    /// <summary>
    /// Only changes the label, showing the value rounded to two decimals; the sensitivity is stored
    /// only by SaveSettings.
    /// </summary>
    public void ChangeSensText(float sens)
    {
        sensText.text= "Sensitivity: " + System.Math.Round(sens, 2).ToString();
    }

    /// <summary>
    /// Each case 0 to 8 blanks its label while waiting for input and calls completeRebind when a
    /// key is matched. OnMatchWaitForAnother(.1f) waits 0.1 seconds after a match in case a better
    /// control follows. Any other value of control starts nothing.
    /// </summary>
    public void StartRebinding(int control)
    {
        //make the clicked on box empty

        switch (control)
        {
            case 0:
                movementKeys[0].text = "";
                rebindingOperation = playerControls.Player.Move.PerformInteractiveRebinding(1).OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 1:
                movementKeys[1].text = "";
                rebindingOperation = playerControls.Player.Move.PerformInteractiveRebinding(2).OnMatchWaitForAnother(.1f).OnComplete(operation => {
                        completeRebind();
                    }).Start();
                break;

            case 2:
                movementKeys[2].text = "";
                rebindingOperation = playerControls.Player.Move.PerformInteractiveRebinding(3).OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 3:
                movementKeys[3].text = "";
                rebindingOperation = playerControls.Player.Move.PerformInteractiveRebinding(4).OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 4:
                interactKey.text = "";
                rebindingOperation = playerControls.Player.Interact.PerformInteractiveRebinding().OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 5:
                fireKey.text = "";
                rebindingOperation = playerControls.Player.Fire.PerformInteractiveRebinding().OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 6:
                dropKey.text = "";
                rebindingOperation = playerControls.Player.DropItem.PerformInteractiveRebinding().OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 7:
                pauseKey.text = "";
                rebindingOperation = playerControls.Player.GameMenu.PerformInteractiveRebinding().OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

            case 8:
                playerListKey.text = "";
                rebindingOperation = playerControls.Player.PlayerList.PerformInteractiveRebinding().OnMatchWaitForAnother(.1f).OnComplete(operation => {
                    completeRebind();
                }).Start();
                break;

        }
    }

    /// <summary>
    /// Redraws every label, not just the one that changed, so it can also refresh the screen after
    /// a reset or a reload. The null-conditional is needed because those callers reach it when no
    /// rebind is running.
    /// </summary>
    void completeRebind()
    {
        Debug.Log("Rebind Complete");

        movementKeys[0].text = playerControls.Player.Move.GetBindingDisplayString(1);
        movementKeys[1].text = playerControls.Player.Move.GetBindingDisplayString(2);
        movementKeys[2].text = playerControls.Player.Move.GetBindingDisplayString(3);
        movementKeys[3].text = playerControls.Player.Move.GetBindingDisplayString(4);
        interactKey.text = playerControls.Player.Interact.GetBindingDisplayString();
        fireKey.text = playerControls.Player.Fire.GetBindingDisplayString();
        dropKey.text = playerControls.Player.DropItem.GetBindingDisplayString();
        pauseKey.text = playerControls.Player.GameMenu.GetBindingDisplayString();
        playerListKey.text = playerControls.Player.PlayerList.GetBindingDisplayString();


        rebindingOperation?.Dispose();
        rebindingOperation = null;
    }

    /// <summary>
    /// Changes only the live controls and the slider; PlayerPrefs keeps the old values until
    /// SaveSettings is called.
    /// </summary>
    public void ResetBindings()
    {
        //put all control back to the default settings in the unity input asset
        playerControls.LoadBindingOverridesFromJson("");

        //set sliders back to default
        senSlider.value = 3;
        ChangeSensText(senSlider.value);
        completeRebind();
    }


    /// <summary>
    /// Discards edits made since the last save by reapplying the stored overrides and the stored
    /// sensitivity, then refreshes the sensitivity label and all key labels.
    /// </summary>
    public void ClearUnsavedBindings()
    {
        //load bindings back to playerprefs
        playerControls.LoadBindingOverridesFromJson(PlayerPrefs.GetString("Rebinds"));

        //put back to playerprefs since thats whats loaded
        senSlider.value = PlayerPrefs.GetFloat("Sensitivity");
        ChangeSensText(senSlider.value);
        completeRebind();
    }

}
