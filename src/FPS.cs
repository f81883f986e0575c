/*
 * Counts the frames drawn within the last second of unscaled time, shows that number in a GUIText,
 * and keeps the object last among its siblings so it draws on top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FPS : MonoBehaviour
{
 
    Queue<float> updatePoints = new Queue<float>();
    GUIText fpsShow;
 
    void Awake()
    {
        fpsShow = GetComponent<GUIText>();
    }
 
    void Update()
    {
       	transform.SetAsLastSibling();
        // Drops timestamps older than one second from the front; the queue holds them oldest
        // first.
        while (updatePoints.Count > 0)
        {
            if (Time.unscaledTime - updatePoints.Peek() <= 1)
            break;
            updatePoints.Dequeue();
        }
        updatePoints.Enqueue(Time.unscaledTime);
        // The count includes the frame just added, so it is one more than the number of frame
        // gaps. Example: 61 timestamps within one second show "60 fps".
        fpsShow.text =  (updatePoints.Count - 1) + " fps";
    }
}
