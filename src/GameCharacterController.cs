/*
 * Shared base for player and enemy characters. Start caches the body, text and animators and
 * applies the starting facing. Move sets horizontal speed and flips the sprites, and Attack opens
 * a short attacking window that subclasses check in their trigger callbacks. Taking damage or
 * falling below y = -10 leads to OnCharacterDied, which notifies the game according to the
 * object's tag and then destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Weapons;
using Debug = UnityEngine.Debug;

[Serializable]
public class GameCharacterController : MonoBehaviour
{
	public GameObject spritesObject;
	public GameObject legsObject;
	public GameObject textObject;
	public Collider2D weaponCollider;
	
	public float movementSpeed = 10f;
	public float jumpForce = 100f;

	public float maxHealth = 100f;
	
	public bool isFacingRight = true;

	[SerializeField]
	protected Weapon weapon;
	[SerializeField]
	protected bool isAttacking;

	[SerializeField]
	protected float health;

	protected Rigidbody2D rigidBody;
	protected TextMesh textMesh;
	protected Animator spritesAnimator;
	protected Animator legsAnimator;


	public virtual void ApplyDamage(float damage)
	{
		// Health cannot drop below zero, and the hit sound plays on every call, including the
		// fatal one.
		health = Mathf.Clamp(health - damage, 0f, 100f);
		
		
		GameController.instance.audioControl.PlayHit();

		if (health <= 0f)
		{
			OnCharacterDied();
		}
	}

	void LateUpdate()
	{
		if (transform.position.y < -10f)
		{
			OnCharacterDied();
		}
	}
	
	/// <summary>
	/// An enemy raises EnemyKilled with itself as the data before Destroy takes effect, so
	/// observers can still read its position.
	/// </summary>
	protected void OnCharacterDied()
	{
		if (gameObject.CompareTag("Enemy"))
		{
			GameController.instance.observable.Notify(Observer.Observable.Events.EnemyKilled, gameObject);	
		}

		if (gameObject.CompareTag("Player"))
		{
			GameController.instance.GameOver();
		}
		
		
		Destroy(gameObject);
	}

	

	protected virtual void Start()
	{
		health = maxHealth;

		rigidBody = GetComponent<Rigidbody2D>();
		textMesh = textObject.GetComponent<TextMesh>();
		spritesAnimator = gameObject.GetComponent<Animator>();
		legsAnimator = legsObject.GetComponent<Animator>();

		SetSpritesOrientation(isFacingRight);
	}

	protected void Move(float movement)
	{
		Vector3 velocity = rigidBody.velocity;
		velocity.x = movement * movementSpeed;
		rigidBody.velocity = velocity;
		
		if (movement > 0f && isFacingRight == false)
		{
			isFacingRight = true;
			SetSpritesOrientation(isFacingRight);
		}
		else if (movement < 0f && isFacingRight == true)
		{
			isFacingRight = false;
			SetSpritesOrientation(isFacingRight);
		}
	}

	private void SetSpritesOrientation(bool isRightOriented)
	{
		Vector3 scale = spritesObject.transform.localScale;
		// Taking the absolute value first makes the result independent of the current sign, so
		// repeated calls with the same flag leave the scale unchanged.
		scale.x = Mathf.Abs(scale.x) * (isRightOriented ? 1 : -1);
		spritesObject.transform.localScale = scale;
	}
	
	protected void Say(string message, float duration)
	{
		StartCoroutine(SayCoroutine(message, duration));
	}
	
	private IEnumerator SayCoroutine(string message, float duration)
	{
		textMesh.text = message;
		
		// Real time is used, so the message clears after duration seconds whatever the time scale
		// is.
		yield return new WaitForSecondsRealtime(duration);
		
		textMesh.text = String.Empty;
	}
	
	protected void Attack()
	{
		StartCoroutine(StartAttack());
	}

	private IEnumerator StartAttack()
	{
		isAttacking = true;
		spritesAnimator.SetInteger("attackType", 1);
		
		// The attack window lasts 0.2 seconds of scaled game time.
		yield return new WaitForSeconds(0.2f);

		isAttacking = false;
	}
}
