/*
 * Acts as a pressure plate: it counts objects tagged Player, Enemy or Box inside its trigger and
 * toggles the linked lasers when the plate becomes occupied and again when it is empty. Each
 * qualifying entry also starts a coroutine for every listed object. A movable object slides along
 * X or Z, waits, and slides back, with any enabled PileMove paused meanwhile. A rotatable object
 * turns about Y once and stays turned. A per-object IsMoving flag makes overlapping starts return
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloorButton : MonoBehaviour
{
    [System.Serializable]
    public class MovebleObject
    {
        public Transform obj;
        public bool axisX;
        public float distantion;
        public bool smooth;
        public float speed;
        public float waiting;
        /// <summary>
        /// Set for the whole run of Move, so a second press during that time cannot stack a second
        /// movement on the same object.
        /// </summary>
        [HideInInspector]
        public bool IsMoving = false;
    }
    [System.Serializable]
    public class RotatableObkects
    {
        public Transform obj;
        public bool left;
        public float angle;
        public bool smooth;
        public float speed;
        [HideInInspector]
        public bool IsMoving = false;
    }

    public MovebleObject[] objects = new MovebleObject[1];
    public RotatableObkects[] rot = new RotatableObkects[0];
    public Laser[] lasers = new Laser[0];
    /// <summary>
    /// Lasers toggle only on the 0→1 and 1→0 transitions, so several bodies on the plate count as a
    /// single press.
    /// </summary>
    private int GameobjectsInTrigger = 0;

    private IEnumerator Move(MovebleObject o)
    {
        if (o.IsMoving)
            yield break;

        o.IsMoving = true;

        bool pileActive = false;
        PileMove pm = o.obj.GetComponent<PileMove>();
        // PileMove is disabled for the whole trip and re-enabled at the end only if it was enabled
        // at the start.
        if (pm != null && pm.enabled)
        {
            pm.enabled = false;
            pileActive = true;
        }
        Vector3 start = o.obj.position;
        // The target is fixed when the coroutine starts, offset by distantion along X or along Z;
        // a negative distance moves the other way.
        Vector3 to = o.axisX == true ? new Vector3(o.obj.position.x + o.distantion, o.obj.position.y, o.obj.position.z) : new Vector3(o.obj.position.x, o.obj.position.y, o.obj.position.z + o.distantion);


        while (Vector3.Distance(o.obj.position, to) > 0.01f)
        {
            if (o.smooth)
            {
                // With smooth set, each frame closes a fraction speed*deltaTime of the remaining
                // gap, slowing near the target. MoveTowards instead moves at a constant speed
                // units per second.
                o.obj.position = Vector3.Lerp(o.obj.position, to, Time.deltaTime * o.speed);
            }
            else
            {
                o.obj.position = Vector3.MoveTowards(o.obj.position, to, Time.deltaTime * o.speed);
            }
            yield return null;
        }
        // Snaps exactly onto the target, because the loop stops within 0.01.
        o.obj.position = to;

        yield return new WaitForSeconds(o.waiting);

        to = start;
        while (Vector3.Distance(o.obj.position, to) > 0.01f)
        {
            if (o.smooth)
            {
                o.obj.position = Vector3.Lerp(o.obj.position, to, Time.deltaTime * o.speed);
            }
            else
            {
                o.obj.position = Vector3.MoveTowards(o.obj.position, to, Time.deltaTime * o.speed);
            }
            yield return null;
        }
        o.obj.position = to;
        if (pileActive)
        {
            pm.enabled = true;
        }
        o.IsMoving = false;
    }

    private IEnumerator Rotate(RotatableObkects o)
    {
        if (o.IsMoving)
            yield break;

        o.IsMoving = true;
        Vector3 rot = o.obj.eulerAngles;
        // The target is computed from the current yaw, so each completed press adds another angle.
        // The object is never turned back.
        Quaternion to = o.left == true ? Quaternion.Euler(new Vector3(rot.x, rot.y - o.angle, rot.z)) : Quaternion.Euler(new Vector3(rot.x, rot.y + o.angle, rot.z));
        while (Quaternion.Angle(o.obj.rotation, to) > 0.1f)
        {
            if (o.smooth)
            {
                o.obj.rotation = Quaternion.Lerp(o.obj.rotation, to, Time.deltaTime * o.speed);
            }
            else
            {
                // Here speed is in degrees per second.
                o.obj.rotation = Quaternion.RotateTowards(o.obj.rotation, to, Time.deltaTime * o.speed);
            }
            yield return null;
        }
        o.obj.rotation = to;
        o.IsMoving = false;


    }

    private void OnTriggerEnter(Collider c)
    {
        if ((c.tag == "Player" || c.tag == "Enemy" || c.tag == "Box"))
        {
            GameobjectsInTrigger++;
            if (GameobjectsInTrigger == 1)
            {
                for (int i = 0; i < lasers.Length; i++)
                {
                    lasers[i].ChangeState();
                }
            }
            // Moves start on every qualifying entry, not only the first one, but IsMoving makes
            // calls made during a run return at once.
            for (int i = 0; i < objects.Length; i++)
            {
                StartCoroutine(Move(objects[i]));
            }
            for (int i = 0; i < rot.Length; i++)
            {
                StartCoroutine(Rotate(rot[i]));
            }
        }
    }

    private void OnTriggerExit(Collider c)
    {
        if ((c.tag == "Player" || c.tag == "Enemy" || c.tag == "Box"))
        {
            GameobjectsInTrigger--;
            if (GameobjectsInTrigger == 0)
            {
                for (int i = 0; i < lasers.Length; i++)
                {
                    lasers[i].ChangeState();
                }
            }
        }
    }
}
