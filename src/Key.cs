/*
 * Opens the Exit-tagged ExitDoor when the player enters this trigger, then removes the key.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            GameObject.FindGameObjectWithTag("Exit").GetComponent<ExitDoor>().OpenDoor();
            Destroy(gameObject);
        }
    }
}
