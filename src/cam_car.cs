/*
 * Each frame places the camera at a fixed world offset from target, height up and distance along
 * z, then turns it to face target.
 */
using System;
using UnityEngine;

[Serializable]
public class cam_car : MonoBehaviour
{
	public Transform target;
	public float distance = 10;
	public float height = 5;
	private Vector3 cameraFollowOffset = Vector3.zero;
	
	public virtual void Start ()
	{
	    // The offset is fixed once in Start, so later changes to height or distance have no
	    // effect.
	    cameraFollowOffset = new Vector3(0, height, distance);
	}
	
	public virtual void Update ()
	{
	    transform.position = target.position + cameraFollowOffset;
	    transform.LookAt(target);
	}
	
	public virtual void Main ()
	{
	}
}
