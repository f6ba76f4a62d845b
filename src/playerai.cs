using UnityEngine;

public class playerAI : MonoBehaviour {
 
public Transform[] waypoint;
//the speed enemy moves
public float patrolSpeed = 3f;
//animation clips
public AnimationClip idleAnim;
public AnimationClip walkAnim;
public AnimationClip runAnim;
public AnimationClip attackAnim;
public AnimationClip deathAnim;
public AnimationClip hitAnim;
public AnimationClip reloadAnim;
public Transform PosGo;
 
//if loop is true it starts over from start once it reaches its final waypoint
public bool loop = true;
private bool attack;
//pauseDuration: how long the enemy stops when it reaches waypoint
public float pauseDuration;
private float curTime;
 
private int currentWaypoint;
 
//dampingLook: how smooth we want the rotation to be when enemy turns towards a waypoint
public float dampingLook = 6f;
 
private CharacterController character;
private CollisionFlags collisionFlags;
private float verticalSpeed;
public float RunSpeed = 0.1f;
private float gravity = 20.0f;
 
private bool forward = true;
 
//attackRange is the distance for enemy to chase after player once it waypoints up
public float attackRange= 15.0f;
//fireRange is the distance within that enemy can attack
public float fireRange= 50.0f; 
private float health = 100.0f;
 
//timeBetweenFireShots: time it takes between enemy shots
public float timeBetweenFireShots = 0.3f;
 
public LayerMask playerLayer;
 
public float damage = 5.0f;
public float ownDamage = 20.0f;
 
//the player and some variables to hold the player if enemy sees him, the player is the player that is tagged "Player"
//an enemy will not attack if the player does not have the player tag
public Transform Player;
private RaycastHit hit;
private int closestIndex;
//if the enemy dies
private bool dead = false;
public GameObject muzleFlash;
//variables to hold the instantiated gameobjects
private GameObject obj;
public int Bullets = 20;
private bool Reload = false;
public GameObject blood;
 
public GameObject ragdoll;
 
 
void  Start (){
 
	character = GetComponent<CharacterController>();
	Player = GameObject.FindGameObjectWithTag("Player").transform;
	if(gameObject.tag == "enemyPat1")
	{
	  for(int i = 0; i < waypoint.Length; i++)
		{
		  // The tag picks the first point name, so enemyPat1 with 5 waypoints uses point1 to
		  // point5. The inspector's array length decides how many are read. A missing name makes
		  // Find return null, and .transform then throws.
		  waypoint[i] = GameObject.Find("point" + (i+1)).transform;
		}
	}
	else if(gameObject.tag == "enemyPat2")
	{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+6)).transform;
			}
		}
	 else if(gameObject.tag == "enemyPat3")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+12)).transform;
			}
		}
	 else if(gameObject.tag == "enemyPat4")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+16)).transform;
			}
		}
	else if(gameObject.tag == "enemyPat5")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+22)).transform;
			}
		}
	else if(gameObject.tag == "enemyPat6")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+28)).transform;
			}
		}
	else if(gameObject.tag == "enemyPat7")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+31)).transform;
			}
		}
	else if(gameObject.tag == "enemyPat8")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+34)).transform;
			}
		}
		else if(gameObject.tag == "enemyPat9")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+37)).transform;
			}
		}
		else if(gameObject.tag == "enemyPat10")
		{
		  for(int i = 0; i < waypoint.Length; i++)
			{
			  waypoint[i] = GameObject.Find("point" + (i+40)).transform;
			}
		}
	 InvokeRepeating("CheckClosestPoint", 2.0f, 10.0f);
	
}

void Update () {
 	
    if(dead)
	{
		return;
    }
	
    // ATTACK is shared by every enemy, so one sighting alerts them all. attack is never set back
    // to false here.
    if(SpawnerManager.ATTACK)
	{
        attack = true;
    }		
	 
  //PATROLLING BEGINS
	//moving forward and not all waypoints visited yet
  if (currentWaypoint < waypoint.Length && !attack && forward) {
	//call patrol function to move the enemy
	
	patrol(forward);
      }
	//moving backward and not all waypoints visited yet
  else if (currentWaypoint >= 0 && !attack && !forward) {
	//call patrol function to move the enemy
	
	  patrol(forward);
	  }
	  //is loop is set to true enemy will start over with his path once it reaches its final waypoint
	else if(loop && !attack) {
	  //negate the state of forward to go backwards among waypoints
	  
          forward = !forward;
	   // Arriving at the last point leaves the index at Length, so it is set back to Length-1.
	   // With 4 points the route runs 0,1,2,3,3,2,1,0,0,1, and each end point gets a second pause.
	   if(forward == false && !attack)
	     {
			  currentWaypoint = waypoint.Length-1;
		    }
		else if(forward == true)
		{
		    currentWaypoint = 0;
		  }
	   }
   //PATROLLING ENDS
  
   if(isPlayerinRange(attackRange))
   {
     SpawnerManager.ATTACK = true;
	 // Once the alarm is raised, the enemy no longer waits at waypoints.
	 pauseDuration = 0.0f;
     closestIndex = findClosestPoint();
   }
   
    if(attack)
    {
        // Patrolling can leave the index at -1 or Length, so it is clamped before it indexes
        // waypoint.
        currentWaypoint = Mathf.Clamp(currentWaypoint, 0, waypoint.Length - 1);
        closestIndex = findClosestPoint();
        // The index is the point being walked to, so the enemy fires only once it has reached it.
        Vector3 closest = waypoint[closestIndex].position;
        closest.y = transform.position.y;
        if(currentWaypoint == closestIndex && (closest - transform.position).magnitude < 0.5)
        {
		  if(isPlayerinRange(fireRange) && SpawnerManager.GAMEOVER == false)
            {
                transform.LookAt(Player);
                // Firing waits until the reload animation has finished. Bullets is refilled when
                // the reload starts.
                if(Reload == false && animation.IsPlaying(reloadAnim.name) == false)
                {
                   animation.Play(attackAnim.name);
                   AttackPlayer(fireRange);
               }
               else
               {
                    animation[reloadAnim.name].speed = 0.7f;
                    animation.Play(reloadAnim.name, PlayMode.StopAll);
                    Bullets = 20;
                    Reload = false;
               }
            }

        }
        else
        {
            if(currentWaypoint < closestIndex)
            {
                patrol(true);
            }
            else
            {
                patrol(false);
            }
        }
    }
}

void CheckClosestPoint() {
    if(attack)
    {
    closestIndex = findClosestPoint();
    }
}
 
private int findClosestPoint(){

   float distance = Vector3.Distance(waypoint[0].transform.position, Player.transform.position);
    int closestWay = 0;
    for(int i = 0; i < waypoint.Length; i++)
    {
        // The comparison is strict, so ties keep the lower index. waypoint must hold at least one
        // entry.
        if(distance > Vector3.Distance(waypoint[i].transform.position, Player.transform.position))
           {
             distance = (Vector3.Distance(waypoint[i].transform.position, Player.transform.position));
             closestWay = i;
           }
    }
    return closestWay;   
}
 
void patrol(bool forw) {
if (IsGrounded ()){
			verticalSpeed = 0;
		}	else {
		verticalSpeed -= gravity * Time.deltaTime;
		}
 
//the position enemy is heading to (a waypoint we set on field)
Vector3 dest = waypoint[currentWaypoint].position;
//this vector3.y is the same with the enemy so the enemy does not go up or below "sink into terrain, float in the air etc..", y axis of dest is not effected
dest.y = transform.position.y;
//enemy direction
Vector3 dir = dest - transform.position;
//if the enemy is close enough to the waypoint it has reached it
if (dir.magnitude < 0.5) {
//stop moving and play idle animation
animation.Play(idleAnim.name);
        // A curTime of 0 means no wait is running. AttackPlayer uses the same field as its shot
        // timer.
        if(curTime == 0)
            curTime = Time.time;
//if the time elapsed since last waypoint is equal or more than "pauseDuration" then we can continue on the path
if(Time.time - curTime >= pauseDuration) {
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
	//if enemy has not reached the waypoint it will move to destination waypoint
else {
    	if(attack)
    {
	  animation.Play(runAnim.name);
	  // patrolSpeed keeps RunSpeed from here on, and walking never restores it.
	  patrolSpeed = RunSpeed;
    }
	else
	{
	  animation.Play(walkAnim.name);
	  }
 
//rotate enemy towards the waypoint he is heading
Quaternion rotation = Quaternion.LookRotation(dest - transform.position);
transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * dampingLook);
 
collisionFlags = character.Move((dir.normalized*patrolSpeed + new Vector3 (0, verticalSpeed, 0)) * Time.deltaTime);		
	}
 
	
}
 
//is enemy touching the ground?
bool IsGrounded() {
	return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
}


void AttackPlayer(float range){
// Audio starts whenever this is called, even if the ray misses the player.
if(audio.isPlaying == false)
{
    audio.Play();
}
Vector3 dir = Player.transform.position - transform.position;
if(Physics.Raycast(transform.position, dir, out hit, range, playerLayer))
   {
    if(hit.collider.tag == "Player")
    {
        Debug.DrawLine(PosGo.position, hit.point, Color.red);
        if(curTime == 0)
            curTime = Time.time;
        	if(Time.time - curTime >= timeBetweenFireShots) {
	  		     obj = Instantiate(muzleFlash, PosGo.transform.position, PosGo.transform.rotation) as GameObject;
                 hit.collider.gameObject.SendMessage("SubtractHealth",damage,SendMessageOptions.DontRequireReceiver);
		   		 curTime = 0;
                // Damage is sent before the count is checked, so a magazine of 20 gives 21
                // damaging shots, and the shot at zero flags the reload.
                if(this.Bullets > 0)
                     this.Bullets--;
                else
                     Reload = true;
         }
    }
}
}

bool isPlayerinRange(float range) {

float distance = Vector3.Distance(transform.position, Player.transform.position); 

// Distance is measured from the body, but line of sight is cast from PosGo. Anything on
// playerLayer that isn't tagged Player blocks the view.
if(distance < range)
   {
      
        Vector3 dir = Player.transform.position - PosGo.transform.position;
        if(Physics.Raycast(PosGo.position, dir, out hit, range, playerLayer))
        {
           Debug.DrawLine(PosGo.position, hit.point, Color.green);
           if(hit.collider.tag == "Player")
           {
            return true;
           }
           else
           {
            return false;
           }
        }
        else
        {
            return false;
        }
   }
else
  {
   return false;
  }
}

void Hit(RaycastHit hit){
 if(dead == false)
 {
  // Health is tested before it is reduced. With 100 health and 20 damage, five hits bring it to 0
  // and the sixth kills. Blood only spawns on non-lethal hits.
  if(health > 0)
  {
   health -= ownDamage;
   GameObject bloodInstance = Instantiate(blood, hit.point, Quaternion.identity) as GameObject;
   Destroy(bloodInstance, 0.3f);
  }
  else
  {
   dead = true;
 
   Instantiate(ragdoll, transform.position, transform.rotation);
   // The object is destroyed after 4 seconds, and OnDestroy then counts the kill.
   gameObject.SetActive(false);
   Destroy(gameObject, 4);
  }
 }
}

void PlaceRagdoll() {
Instantiate(ragdoll, transform.position, transform.rotation);
 
}

void OnDestroy() 
{
    SpawnerManager.ENEMIES_KILLED ++;
}


 

}
