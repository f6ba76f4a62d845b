using UnityEngine;

public class DinoAI : MonoBehaviour {
	//Waypoints that AI will walk towards
	public GameObject[] patrolWayPoints;
	public GameObject[] patrolRunningWayPoints;
	
	//Speed of Nav and wait times
	public float patrolSpeed = 2f;
	public float chaseSpeed = 5f;
	public float chaseWaitTime = 5f;
	public float patrolWaitTime = 1f;
	
	//Nav
	private NavMeshAgent nav;
	private Transform player;

	private float chaseTimer;
	private float patrolTimer;
	private int wayPointIndex;
	private int RunningwayPointIndex;

	private bool runDino;
	
	int i;
	
	void Awake()
	{
		//Obtaining nav mesh agent
		nav = GetComponent<NavMeshAgent>();
	}


	void Update()
	{
	Patrolling();
	}
	
	/// <summary>
	/// The destination is set every frame, so a new index takes effect at once. Waiting counts only
	/// within stopping distance; walking resets the timer.
	/// </summary>
	private void Patrolling()
	{
			//Set nav speed
			nav.speed = patrolSpeed;
			
			//If remaining distance is less than or equal to stopping distance, then move to different waypoints
			if(nav.remainingDistance <= nav.stoppingDistance)
			{
				//Playing animation
				animation.Play("IDLE", PlayMode.StopAll);
				
				//Updating patrolTimer
				patrolTimer += Time.deltaTime;
				
				//If patrolTimer exceeds patrol wait time
				if(patrolTimer >= patrolWaitTime)
				{
					//If waypoint index is end of the patrolWayPoint length, then start waypoints from beginning, otherwise go to next one
					if(wayPointIndex == patrolWayPoints.Length - 1)
					{
						// Wraps from the last waypoint to the first, so the patrol cycles instead
						// of reversing.
						wayPointIndex = 0;
					}else
					{
						wayPointIndex++;
					}
					
					//Reset timer
					patrolTimer = 0;
				}
			}else
			{
				//Playing animation
				animation.Play("Walking", PlayMode.StopAll);
				
				//Reset timer
				patrolTimer = 0;
			}
			//Set destination
			nav.destination = patrolWayPoints[wayPointIndex].transform.position;
	}
	
	private void DinoRunTrue()
	{
		runDino = true;
	}
}
