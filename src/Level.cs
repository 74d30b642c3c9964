using UnityEngine;

public class Level : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
    
    }
}
