/*
 * Shows frames per second in the attached GUIText. A coroutine started in Start loops forever: it
 * counts the frames during each wait of frequency seconds and divides them by the real time that
 * passed.
 */
using UnityEngine;
using System.Collections;
 
[RequireComponent(typeof (GUIText))]
public class FPSCounter : MonoBehaviour
{
    public int FramesPerSec { get; protected set; }
 
    public float frequency = 0.5f;
 
    // Use this for initialization
    void Start()
    {
        gameObject.guiText.text = string.Empty;
        StartCoroutine(FPS());
    }
 
    IEnumerator FPS()
    {
        // Infinite loop executed every "frequency" seconds.
        for(;;) 
        {
            //Wait for frequency seconds then continue.
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
 
            // Display it
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            gameObject.guiText.text = FramesPerSec.ToString()+string.Empty;
        }
    }
}
