/*
 * Sets the main camera's orthographic size to 8 when height/width exceeds 1.95, e.g. 2436/1125 ≈
 * 2.17.
 */
using UnityEngine;

public class IphoneXChecker : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        float temp = (float)Screen.height / (float)Screen.width;
        if (temp > 1.95f)
        {
            Camera.main.orthographicSize = 8;
        }       
    }
}
