using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class RigidBox : MonoBehaviour      //Этот скрипт ставится на все боксы, к которым в движении видут мобилки
{                                         //(Чтобы они ходили по боксам и ломали)
    private Rigidbody r;
    private NavMeshObstacle o;
    private bool entered;

    void Start()
    {
        r = GetComponent<Rigidbody>();
        o = GetComponent<NavMeshObstacle>();
    }

    void OnCollisionStay(Collision collision)
    {
        if ((collision.collider.tag == "Player" || collision.collider.tag == "Box") && !entered)
            StartCoroutine(OnEnter());
    }

    void OnCollisionExit(Collision collision)
    {
        // Only contact with the player or another box ends the moving state.
        if (collision.collider.tag == "Player" || collision.collider.tag == "Box")
        {
            entered = false;
        }
    }

    /// <summary>
    /// The obstacle carves the NavMesh while the box is moving and in contact, and is switched off
    /// once it stops or contact ends.
    /// </summary>
    IEnumerator OnEnter()
    {
        entered = true;
        o.enabled = true;
        while (entered && r.velocity != Vector3.zero)
            yield return null;
        o.enabled = false;
    }
}
