/*
 * Keeps a barricade's health between 0 and _maxHealth and, every frame, turns the health fraction
 * into one of four sprites and a health-bar fill. Damage and repair come in through ZombiHit and
 * Repair. Each one starts a coroutine that changes health at once and then refuses further calls
 * until a cooldown ends. At zero health the barricade counts as dead and its BoxCollider2D is
 * turned off. A later repair above zero turns it back on in the next Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BarikadManager : MonoBehaviour
{

	public float health;
	public float _maxHealth = 200;
	public float _normalHealth;

	public Image _healthBar;
	public SpriteRenderer _mySprite;
	public GameObject _myParticulSystem;

	/// <summary>
	/// Needs at least four entries: index 3 is for more than two thirds of full health, 2 and 1 for
	/// the lower thirds, and 0 for zero health.
	/// </summary>
	public Sprite[] Sprites;

	public bool _isDead;



	public float _HitSafeTime = 2;
	private bool _canBeHit = true;

	public float _RepairSafeTime = 1;
	private bool _canRepair = true;


    // Start is called before the first frame update
    void Start()
    {
        health = _maxHealth;
    }

    // Update is called once per frame
    void Update()
    {
		if (health <= 0)
		{
			health = 0;
			_isDead = true;
		}
		if (health >= _maxHealth)
		{
			health = _maxHealth;
		}
		if (health > 0)
		{
			_isDead = false;
		}

		// Example with the default maximum: health 120 gives 120 / 200 = 0.6, which falls in the
		// (0.33, 0.66] band and shows Sprites[2].
		_normalHealth = health / _maxHealth;
		if (_normalHealth <= 1 && _normalHealth > 0.66)
		{
			_mySprite.sprite = Sprites[3];
		}
		if (_normalHealth <= 0.66 && _normalHealth > 0.33)
		{
			_mySprite.sprite = Sprites[2];
		}
		if (_normalHealth <= 0.33 && _normalHealth > 0)
		{
			_mySprite.sprite = Sprites[1];
		}
		if (_normalHealth == 0)
		{
			_mySprite.sprite = Sprites[0];
		}


		if (!_isDead)
		{

			_healthBar.fillAmount = _normalHealth;
			// The collider stays on while alive and off while dead, so zombies and players only
			// interact with a barricade that is standing.
			GetComponent<BoxCollider2D>().enabled = true;
		}
		else
		{
			_healthBar.fillAmount = 0;
			GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	public void ZombiHit()
	{
		if (_canBeHit)
		{
			// The coroutine is started by its name as a string, so renaming HitSafeTime without
			// changing this string stops damage from ever applying.
			StartCoroutine("HitSafeTime");
		}
	}

	IEnumerator HitSafeTime()
	{
		// With the default 200 maximum, seven accepted hits bring health to zero: six leave 20,
		// and the seventh gives -10, which Update clamps to 0.
		health -= 30;	
		_myParticulSystem.SetActive(true);
		_canBeHit = false;
		yield return new WaitForSeconds(_HitSafeTime);
		_canBeHit = true;
	}

	/// <summary>
	/// PlayerControls calls this with 4 when holding a hammer and -4 otherwise, so the value may be
	/// negative and then acts as damage.
	/// </summary>
	public void Repair(float RepairValue)
	{
		if (_canRepair)
		{
			StartCoroutine("RepairRoutine", RepairValue);
		}
	}

	IEnumerator RepairRoutine(float RepairValue)
	{
		health += RepairValue;
		if(RepairValue < 0)
		{
			_myParticulSystem.SetActive(true);
		}
		// Any repair, positive or negative, blocks further calls for _RepairSafeTime seconds.
		_canRepair = false;
		yield return new WaitForSeconds(_RepairSafeTime);
		_canRepair = true;
	}
}
