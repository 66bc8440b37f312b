/*
 * Drives an enemy that judges distance only along the x axis. Each Update it takes the player as
 * its target when within detectionDistance. Each physics step it attacks when within
 * minDistanceToTarget, or otherwise walks toward the target. Damage reaches the player through
 * this object's trigger, and only when the player enters it during an attack window.
 */
using UnityEngine;
using Weapons;

public class EnemyController : GameCharacterController
{
	[SerializeField]
	private GameObject target;
	
	public float minDistanceToTarget = 3f;
	public float detectionDistance = 7f;

	[SerializeField]
	private float dps = 2f;

	protected override void Start()
	{
		base.Start();
		
		weapon = new Dagger();
	}
	
	void Update()
	{
		SearchPlayer();
	}

	void FixedUpdate()
	{
		if (target == null)
		{
			return;
		}
		
		float distanceToTarget = Mathf.Abs(target.transform.position.x - transform.position.x);
		
		if (distanceToTarget <= minDistanceToTarget)
		{
			Attack();
			return;
		}
		
		MoveTowardTarget();
	}
	
	void SearchPlayer()
	{
		GameObject player = GameController.instance.player;
		if (player == null)
		{
			return;
		}

		float distanceToTarget = Mathf.Abs(player.transform.position.x - transform.position.x);
		// The target is cleared as soon as the player is out of range, e.g. 8 units away with the
		// default of 7, and is picked up again on the next Update if the player comes back.
		target = (distanceToTarget <= detectionDistance) ? player : null;

		legsAnimator.SetBool("isMoving", target != null);
	}

	void MoveTowardTarget()
	{
		int movement = target.transform.position.x > transform.position.x ? 1 : -1;
		Move(movement);
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject == target)
		{
			target = null;
			
			legsAnimator.SetBool("isMoving", false);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (isAttacking)
		{
			if (other.gameObject.CompareTag("Player"))
			{
				GameCharacterController character = other.gameObject.GetComponent<GameCharacterController>();
				character.ApplyDamage(dps);
			}
		}
	}
}
