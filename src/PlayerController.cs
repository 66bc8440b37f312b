/*
 * Player character that reads attack, horizontal and jump input on each physics step. Intoxication
 * from drinking beverages randomly inverts movement, blocks jumps and lowers damage. Drinking
 * raises intoxication and restores health, a coroutine lowers intoxication every second, and face
 * objects switch as the amount crosses the quarter marks. Health and intoxication changes are
 * published through GameController's Observable for the UI.
 */
using System.Collections;
using System.Collections.Generic;
using DefaultNamespace;
using UnityEngine;
using Weapons;

public class PlayerController : GameCharacterController
{
	public GameObject[] faces;
	
	[SerializeField]
	private bool didDrink = false;


	
	private bool movementsInverted = false;
	private bool jumpPrevented = false;
	
	
	[Header("Intoxication")]
	
	[SerializeField]
	private Intoxication intoxication = new Intoxication();

	[SerializeField]
	private float intoxicationDecrease = 0.6f;

	[SerializeField]
	private float dps = 8f;
	
	public override void ApplyDamage(float value)
	{
		base.ApplyDamage(value);
		GameController.instance.observable.Notify(Observer.Observable.Events.PlayerHealthUpdated, health);
	}

	private void RestoreHealth(float amount)
	{
		health = Mathf.Clamp(health + amount, 0f, maxHealth);
		GameController.instance.observable.Notify(Observer.Observable.Events.PlayerHealthUpdated, health);
	}
	
	protected override void Start()
	{
		base.Start();

		
		// Registers itself as the game's player, which enemy search, spawning and beverage drops
		// read.
		GameController.instance.player = gameObject;
		
		weapon = new Sword();
		
		StartCoroutine(DecreaseIntoxication());
	}
    
	void FixedUpdate()
	{
		CheckAttack();
		CheckMovements();
		CheckJump();
	}

	void Update()
	{
		
	}

	void CheckAttack()
	{
		if (Input.GetKey(KeyCode.E))
		{
			Attack();
		}
	}
	
	void CheckMovements()
	{
		float movement = Input.GetAxis("Horizontal");

		bool isMoving = Mathf.Abs(movement) > 0f;

		legsAnimator.SetBool("isMoving", isMoving);
		
		if (isMoving == false)
		{
			return;
		}
		
		// At 70% intoxication or more, each moving physics step has a 20% chance to start a
		// 3-second inversion, unless one is already running.
		if (intoxication.GetProgress() >= 0.7 && movementsInverted == false && Random.value < 0.2)
		{
			StartCoroutine(InvertMovements(3f));
		}

		if (movementsInverted)
		{
			movement *= -1f;   
		}
		
		Move(movement);
	}

	IEnumerator InvertMovements(float duration)
	{
		Say("Ohoooho!!!", 1f);
		movementsInverted = true;
		yield return new WaitForSeconds(duration);
		movementsInverted = false;
	}
	
	IEnumerator PreventJumps(float duration)
	{
		Say("Not sure I can jump with all those drinks...", 4f);
		jumpPrevented = true;
		yield return new WaitForSeconds(duration);
		jumpPrevented = false;
	}

	void CheckJump()
	{
		if (jumpPrevented)
		{
			return;
		}

		// A jump needs the Jump axis held and zero vertical velocity, so no jump starts while the
		// player is rising or falling.
		if (Input.GetAxis("Jump") < 0.01f || Mathf.Abs(rigidBody.velocity.y) > 0f)
		{
			return;
		}

		// From 60% intoxication, a jump attempt has a 35% chance to block jumping for 3 seconds
		// instead.
		if (intoxication.GetProgress() >= 0.6 && Random.value < 0.35)
		{
			StartCoroutine(PreventJumps(3f));
			return;
		}
		
		rigidBody.AddForce(new Vector3(0f, jumpForce, 0f));
		GameController.instance.audioControl.PlayJump();
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Beverage") == false)
		{
			return;
		}
		
		Drink();
		Destroy(other.gameObject);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (isAttacking)
		{
			if (other.gameObject.CompareTag("Enemy"))
			{
				GameCharacterController character = other.gameObject.GetComponent<GameCharacterController>();
				// Damage is applied on every trigger-stay callback during the attack window, not
				// once per swing.
				character.ApplyDamage(GetDps());
			}
		}
	}
	
	float GetDps()
	{
		// The higher threshold is checked first, so above 75% damage drops to a quarter and from
		// over 50% to 75% it is halved.
		if (intoxication.GetProgress() > 0.75f)
		{
			// With the default dps of 8 this gives 2, and the halved case gives 4.
			return dps * 0.25f;
		}

		if (intoxication.GetProgress() > 0.5f)
		{
			return dps * 0.5f;
		}

		return dps;
	}

	void Drink()
	{
		if (didDrink == false)
		{
			GameController.instance.observable.Notify(Observer.Observable.Events.FirstBeverage, null);
			didDrink = true;
		}
		
		
		int amount = 4;

		float before = intoxication.GetProgress();
		intoxication.IncreaseValue(amount);
		float after = intoxication.GetProgress();

		// Each drink adds 4 out of 100, e.g. going from 23 to 27 crosses 25% and shows face 1.
		if (before < 0.25 && after >= 0.25f)
		{
			ShowFace(1);
		}
		else if (before < 0.5f && after >= 0.5f)
		{
			ShowFace(2);
		}
		else if (before < 0.75f && after >= 0.75f)
		{
			ShowFace(3);
		}
		
		
		UpdateIntoxication();
		RestoreHealth(15f);

		GameController.instance.audioControl.PlayDrink();
	}

	void ShowFace(int index)
	{
		// An index equal to faces.Length activates no face; any other index leaves only that face
		// active.
		index = Mathf.Clamp(index, 0, faces.Length);
		
		for (int i = 0; i < faces.Length; i++)
		{
			faces[i].SetActive(i == index);
		}
	}
	
	IEnumerator DecreaseIntoxication()
	{
		while (true)
		{
			float previousIntox = intoxication.GetProgress();
			intoxication.DecreaseValue(intoxicationDecrease);
			float newIntox = intoxication.GetProgress();
			
			// Mirrors the thresholds in Drink on the way down, e.g. 25.3 falling by 0.6 to 24.7
			// shows face 0.
			if (previousIntox >= 0.25 && newIntox < 0.25f)
			{
				ShowFace(0);
			}
			else if (previousIntox >= 0.5f && newIntox < 0.5f)
			{
				ShowFace(1);
			}
			else if (previousIntox >= 0.75f && newIntox < 0.75f)
			{
				ShowFace(2);
			}

			UpdateIntoxication();
			
			yield return new WaitForSeconds(1f);
		}
	}

	void UpdateIntoxication()
	{
		// Sends the Intoxication object itself, which the UI reads with GetValue.
		GameController.instance.observable.Notify(Observer.Observable.Events.IncoxicationUpdated, intoxication);
	}
}
