/*
 * Turns the enemy toward the player target every frame, draws a debug line when its ray hits the
 * player, and takes damage.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour
{
	/// <summary>
	/// This enemy's own health.
	/// </summary>
	public float HEALTH = 100;
	public GameObject Player;
	RaycastHit hit;
	public Transform RayPoint;
	void Start ()
	{
		Player = GameObject.Find ("PlayerSoldier/Soldier/PlayerTarget");
		RayPoint = transform.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/m_16/posGo");

	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.LookAt (Player.transform);
		Vector3 direction = Player.transform.position - transform.position;

		// The ray runs from the enemy's origin up to 100 units, but the drawn line starts at
		// RayPoint instead.
		if (Physics.Raycast (transform.position, direction, out hit, 100)) {
			if (hit.collider.tag == "Player") {
				Debug.DrawLine (RayPoint.position, hit.point, Color.red);
			}
		}
	}

	void ApplyDamage (float damage)
	{
		print (HEALTH);
		// Health can fall below zero; the animation only plays on a later hit.
		if (HEALTH > 0) {
			HEALTH -= damage;
		} else {
			print ("call dead animation");
			animation.Play ("Fire_squat", PlayMode.StopAll);
		}
	}
}
