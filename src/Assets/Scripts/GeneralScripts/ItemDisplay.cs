/*
 * Shows an item by name. It uses the sprite at Images/name if one exists; otherwise it shows the
 * empty sprite and instantiates the mesh at Meshs/name under this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDisplay : MonoBehaviour
{
    [SerializeField]
    private Image itemImage;
    private GameObject heldMesh;
    
    private string name = string.Empty;

    public string Name 
    {
        get
        {
            return name;
        }
        set
        {
            name = value;

            if(heldMesh != null)
            {
                // Any mesh from the previous name is destroyed first, so at most one held mesh
                // exists at a time.
                Destroy(heldMesh);
            }

            if(Resources.Load<Sprite>("Images/" + name) != null)
            {
                itemImage.sprite = Resources.Load<Sprite>("Images/" + name);
            }
            else
            {
                itemImage.sprite = Resources.Load<Sprite>("Images/item-empty");
                GameObject resource = Resources.Load<GameObject>("Meshs/" + name);
                heldMesh = Instantiate(resource, gameObject.transform);
            }
        }
    }
}
