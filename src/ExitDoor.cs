/*
 * Opens an exit by widening a child Projector and enabling the collider, then reports success once
 * the player enters.
 */
using UnityEngine;
using System.Collections;

public class ExitDoor : MonoBehaviour 
{
	Projector p;
	Collider c;

	IEnumerator Open()
	{
		// Lerp only approaches 30, so the loop stops at 28.
		while (p.fieldOfView < 28) 
		{
			p.fieldOfView = Mathf.Lerp (p.fieldOfView, 30, Time.deltaTime * 6);
			yield return null;
		}
	}

	public void OpenDoor()
	{
		StartCoroutine (Open ());
		c.enabled = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") 
		{
			other.GetComponent<Player>().success();
			c.isTrigger = false;
		}
	}

	void Start()
	{
		p = GetComponentInChildren<Projector> ();
		c = GetComponent<Collider> ();
	}
}
