/*
 * Shows a smoothed frame time and frame rate in the top-right corner of the screen.
 */
using UnityEngine;

public class MobileUtilsScript : MonoBehaviour
{
    private const string TEMPLATE = "{0:0.0} ms ({1:0.} fps)";
    
    private float deltaTime = 0.0f;

    public int FontSize = 1;
    
    public Color Color;

    void Update()
    {
        // Each frame moves the average 10% of the way toward the new unscaled frame time, which
        // damps jitter.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        var style = new GUIStyle();

        var rect = new Rect(0, 0, w, h * 2 / 100);
        
        style.alignment = TextAnchor.UpperRight;
        
        // Font height is 2% of screen height times FontSize; with integer division, a 1080-pixel
        // screen gives 21.
        style.fontSize = h * 2 / 100 * FontSize;
       
        style.normal.textColor = Color;
        
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        
        string text = string.Format(TEMPLATE, msec, fps);
        
        GUI.Label(rect, text, style);
    }
}
