/*
 * Fits a name label's background width to its text on start and on each UpdateTextLength call.
 */
using UnityEngine;
using TMPro;

public class NameTextHandler : MonoBehaviour
{
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private RectTransform backgroundImage;

    private void Start() {
        UpdateTextLength();
    }

    public void UpdateTextLength() {
        // Rebuild first so textBounds matches the current text.
        nameText.ForceMeshUpdate();
        float length = nameText.textBounds.size.x;
        Debug.Log("Name text length: " + length);

        backgroundImage.sizeDelta = new Vector2(length + 12, 100);
    }

}
