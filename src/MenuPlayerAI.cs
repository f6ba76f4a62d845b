/*
 * Walks a CharacterController back and forth along waypoints, pausing and idling at each one.
 * Start may refill the waypoint array from scene objects chosen by this object's tag. Update
 * reverses direction at either end when loop is set. patrol moves one step per frame and records
 * collision flags, and IsGrounded reads them on the next frame to decide whether gravity builds
 * up.
 */
using UnityEngine;

public class MenuPlayerAI : MonoBehaviour 
{
	public float patrolSpeed = 3.0f;
	public Transform[] waypoint;
	public bool loop = true;	
	public float dampingLook = 6.0f;
	
	public AnimationClip idleAnim;
	public AnimationClip walkAnim;
	public AnimationClip runAnim;
	public AnimationClip attackAnim;
	public AnimationClip deathAnim;
	
	public float pauseDuration;
	private float curTime;
	
	private int currentWaypoint;
	private CharacterController character;
	
	private float gravity = 20.0f;
	private bool forward=true;
	private CollisionFlags collisionFlags;
	
	private float verticalSpeed = 0.0f;
	
	void Start () 
	{
		character = GetComponent<CharacterController> ();	
		
		// Each tag reads objects named "point" plus an offset; for example enemyPat2 with three
		// slots loads point6, point7 and point8. Any other tag keeps the waypoints set in the
		// Inspector.
		if(gameObject.tag=="enemyPat1")
		{
		for(int i=0;i<waypoint.Length;i++)
		{
			waypoint[i]=GameObject.Find("point"+(i+1)).transform;
		}
		}
		else if(gameObject.tag=="enemyPat2")
		{
			for(int i=0;i<waypoint.Length;i++)
			{
				waypoint[i]=GameObject.Find("point"+(i+6)).transform;
			}
		}
		
		else if(gameObject.tag=="enemyPat3")
		{
			for(int i=0;i<waypoint.Length;i++)
			{
				waypoint[i]=GameObject.Find("point"+(i+12)).transform;
			}
		}
		else if(gameObject.tag=="enemyPat4")
		{
			for(int i=0;i<waypoint.Length;i++)
			{
				waypoint[i]=GameObject.Find("point"+(i+16)).transform;
			}
		}
		else if(gameObject.tag=="enemyPat5")
		{
			for(int i=0;i<waypoint.Length;i++)
			{
				waypoint[i]=GameObject.Find("point"+(i+22)).transform;
			}
		}
	}
	void Update () 
	{
		// Forward movement runs until the index passes the last waypoint, and backward movement
		// runs until it drops below 0.
		if (currentWaypoint < waypoint.Length && forward==true)
		{
			patrol(forward);
		}
		else if(currentWaypoint >= 0 && forward==false)
		{
			patrol(forward);
		}
		
		else if(loop)
		{
			forward=!forward;
			if(forward==false)
			{
				currentWaypoint = waypoint.Length-1;
			}
			else if(forward==true)
			{
				currentWaypoint = 0;
			}
		}
	}
	
	private void patrol(bool forw)
	{
		if (IsGrounded ()) 
		{
			// Vertical speed builds while airborne and drops to zero on landing. The flags come
			// from the previous frame's Move, so the first frame counts as airborne.
			verticalSpeed = 0.0f;
		} 
		
		else 
		{
			verticalSpeed -= gravity * Time.deltaTime;
		}
		
		Vector3 target = waypoint[currentWaypoint].position;
		// Flattening the target to this height makes the 0.5 arrival test use only horizontal
		// distance.
		target.y = transform.position.y;
		
		Vector3 moveDirection = target - transform.position;
		if (moveDirection.magnitude < 0.5f) 
		{	
			animation.Play(idleAnim.name);
			// A curTime of 0 means the wait has not started, so the first frame at the waypoint
			// records its start time.
			if(curTime == 0)
			{
				curTime = Time.time;
			}
			
			if(Time.time - curTime >= pauseDuration)
			{
				if(forw)
				{
					currentWaypoint++;
				}
				else
				{
					currentWaypoint--;
				}
				curTime = 0;
			}
		}
		
		else 
		{
			animation.Play(walkAnim.name);
			
			Quaternion rotation = Quaternion.LookRotation (target - transform.position);
			transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime *dampingLook);
			
			collisionFlags = character.Move ((moveDirection.normalized * patrolSpeed + new Vector3 (0,verticalSpeed,0))*Time.deltaTime);
		}
	}
	
	bool IsGrounded () 
	{
		return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
	}
}
