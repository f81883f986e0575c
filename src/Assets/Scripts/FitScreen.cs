/*
 * Once at start, stretches this object's local scale along one axis by the ratio of the screen
 * aspect to the 720x1280 design aspect.
 */
using UnityEngine;

public class FitScreen : MonoBehaviour {
    public static int Width = 720;
    public static int Height = 1280;

    // Use this for initialization
    void Start () {
        float theBasewidth = Width;                       //设计稿宽
        float theBaseheight = Height;                    //设计稿高
        float nativeWidth = theBasewidth / theBaseheight;  //设计稿宽高比
        Vector3 finalScale = transform.localScale;
        if (((float)Screen.width / Screen.height) > nativeWidth)//屏幕宽高比 > 设计稿宽高比
        {
            // Example: on a 1440x1280 screen, x is multiplied by (1280/1280)*(1440/720) = 2.
            finalScale.x *= ((float)Height / Screen.height) * ((float)Screen.width / Width);
        }
        else
        {
            finalScale.y *= ((float)Width / Screen.width) * ((float)Screen.height / Height);
        }
        transform.localScale = finalScale;//按比例缩放transform  

    }
}
