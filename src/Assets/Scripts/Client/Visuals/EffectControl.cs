using UnityEngine;

public class EffectControl : MonoBehaviour
{
    // Start is called before the first frame update

    public GameObject playerCamera;
    [SerializeField] private ParticleSystem knifeSlash;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayKnifeSlash(Vector3 worldPosition){
        knifeSlash.transform.position = worldPosition;
        // Aim the slash opposite the camera's forward direction so the effect faces the viewer. It
        // needs playerCamera set.
        knifeSlash.transform.rotation = Quaternion.LookRotation(playerCamera.transform.forward * -1);
        knifeSlash.Play();
    }
}
