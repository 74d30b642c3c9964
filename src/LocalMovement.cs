/*
 * Moves the object back and forth forever in local space between its start position and
 * ToPosition, either at constant speed or with easing.
 */
using UnityEngine;

public class LocalMovement : MonoBehaviour {

    public Vector3 ToPosition;
    public bool smooth;
    public float  speed = 3f;
    bool negativemovement=false;
    Vector3 StartPosition;

	void Start ()
    {
        StartPosition = transform.localPosition;
        // The target keeps the start height, so the motion stays level.
        ToPosition = new Vector3(ToPosition.x, transform.localPosition.y, ToPosition.z);
	}

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(ToPosition, 0.5F);
    }

    void Update ()
    {
        if (!negativemovement)
        {
            // Lerp covers speed × deltaTime of the remaining gap each frame, about 5% at 3 ×
            // 0.016, so it slows near the end. The 0.1 threshold is what lets the object count as
            // arrived and turn around.
            if (Vector3.Distance(transform.localPosition, ToPosition) > 0.1f)
            {
                if (smooth)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, ToPosition, Time.deltaTime * speed);
                }
                else
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, ToPosition, Time.deltaTime * speed);
                }
            }
            else
            {
                negativemovement = true;
            }
            return;
        }
        else 
        {
            // The return leg mirrors the outbound one toward the recorded start.
            if (Vector3.Distance(transform.localPosition, StartPosition) > 0.1f)
            {
                if (smooth)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, StartPosition, Time.deltaTime * speed);
                }
                else
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, StartPosition, Time.deltaTime * speed);
                }
            }
            else
            {
                negativemovement = false;
            }
        }	
	}
}
