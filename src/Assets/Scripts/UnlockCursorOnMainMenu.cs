/*
 * Unlocks and shows the cursor whenever this object becomes enabled.
 */
using UnityEngine;
using Mirror;

public class UnlockCursorOnMainMenu : MonoBehaviour
{
    public void OnEnable()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
}
