/*
 * Fades the dev image in, holds it for three seconds, fades it out and then loads the MainMenu
 * scene, all stepped by physics ticks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DevCard : MonoBehaviour
{
    [SerializeField] private Image devImage;
    private Color devColor = new Color(0,0,0);
    private float timer = 0;
    private bool completedFadeIn = false;
    // Start is called before the first frame update
    void Start()
    {
        // devColor starts from the image's own color so that the alpha read from devImage and the
        // alpha written back to it stay in step.
        devColor = devImage.color;
    }

    void FixedUpdate()
    {
        Debug.Log(devColor.a);
        if(devImage.color.a < 1 && !completedFadeIn)
        {
            // Alpha rises by fixedDeltaTime per tick, so the fade from 0 to 1 takes about one
            // second.
            devColor.a += Time.fixedDeltaTime;
            devImage.color = devColor;
            return;
        }
        else
        {
            completedFadeIn = true;
        }

        // The hold timer starts counting on the tick where the fade-in is marked complete.
        timer+= Time.fixedDeltaTime;
        //Wait for 3 seconds before fading out.
        if(timer < 3f){
            return;
        }
        
        if(devImage.color.a > 0f)
        {
            devColor.a -= Time.fixedDeltaTime;
            devImage.color = devColor;
            return;
        }

        SceneManager.LoadScene("MainMenu");
    }
}
