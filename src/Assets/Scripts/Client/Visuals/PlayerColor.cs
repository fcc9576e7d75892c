using UnityEngine;

public class PlayerColor : MonoBehaviour
{
    public Renderer renderer;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void SetPlayerColor(Color color) {
        // Only material slot 1 takes the tint, so the renderer needs at least two materials.
        renderer.materials[1].SetColor("_PlayerColor", color);
    }
}
