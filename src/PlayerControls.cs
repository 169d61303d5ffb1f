/*
 * Drives one gamepad player: movement, jumping, facing, attacks, carrying items, health and
 * revival. InputManager sets _myPlayerIndex at spawn. FixedUpdate then copies that pad's state
 * into InputManager._state and _prevState every physics step. Update, FixedUpdate and
 * OnTriggerStay2D all find button edges from those arrays through Pressed and Released. The
 * carried item in child and _myState change together with PickUpManager's flags. Health drops
 * through ZombiHit and the TooFar coroutine and rises through InZone; SafeZone's trigger switches
 * between the last two. At zero health the player drops its item, hides two children and waits for
 * Y to revive at the safe zone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;

public class PlayerControls : MonoBehaviour
{
    public InputManager _inputManager;

    public Vector2 _myControllerAxis;

    public PlayerIndex _myPlayerIndex;

    public Animator _MyAnimator;

    /// <summary>
    /// Set every Update by a short downward ray; it limits jumping and the vertical stick force to
    /// grounded frames.
    /// </summary>
    public bool _isGounded = true;


    public Rigidbody2D _myRigidBody;


    public Vector2 Velocity;

    public float _mySpeedForce;
    public float _myJumpForce;

    /// <summary>
    /// Hand means nothing is carried. The value picks the animator's IdleValue and what the X
    /// attack does.
    /// </summary>
    public State _myState;

  

    public enum State
    {
        Hand,
        Axe,
        Fire,
        Hammer,
        Home,
        DeadPlayer
    }

    public SafeZone _mySafeZone;

    public GameObject _itemLink;

    /// <summary>
    /// Transform of the carried item, set by PickUpManager on pickup and cleared by DropOnRelease
    /// after a drop.
    /// </summary>
    public Transform child;


    public float health;
    public float _maxHealth;
    /// <summary>
    /// Makes the death handling in Update run once per death; revival clears it.
    /// </summary>
    private bool _stopDead;
    public Image _healthBar;

    public bool _isDead;

    public float _HitSafeTime = 1;
    private bool _canBeHit = true;

    /// <summary>
    /// Last ground collider found by the ray in Update. PassPlatform reads it, so it needs at least
    /// one grounded frame first.
    /// </summary>
    private Collider2D hitCollider;
    public LayerMask _layerMask;

    public  LineRenderer laserLineRenderer;   
    public  float laserWidth = 0.1f;
    public  float laserMaxLength = 5f;

    // Start is called before the first frame update
    void Start()
    {
        _mySafeZone = FindObjectOfType<SafeZone>();
        health = _maxHealth;

        _myState = State.Hand;
        _inputManager = FindObjectOfType<InputManager>();
    }

    public void PassPlatform()
    {
        hitCollider.GetComponent<PlatformEffector2D>().rotationalOffset = 0f;
    }

    /// <summary>
    /// Colours the line with this player's entry in GameManager._colors. It ends the line length
    /// units along direction unless Physics.Raycast reports a hit, which then becomes the end
    /// point.
    /// </summary>
    private void ShootLaserFromTargetPosition(Vector3 targetPosition, Vector3 direction, float length)
    {
        laserLineRenderer.startColor = _inputManager._gameManager._colors[(int)_myPlayerIndex];
        laserLineRenderer.endColor = _inputManager._gameManager._colors[(int)_myPlayerIndex];

        Ray ray = new Ray(targetPosition, direction);
        RaycastHit raycastHit;
        Vector3 endPosition = targetPosition + (length * direction);

        if (Physics.Raycast(ray, out raycastHit, length))
        {
            endPosition = raycastHit.point;
        }

        laserLineRenderer.SetPosition(0, targetPosition);
        laserLineRenderer.SetPosition(1, endPosition);
    }
    // Update is called once per frame
    void Update()
    {
		//Keyboard Inputs
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (Input.GetKeyDown(KeyCode.R))
		{

			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}

		// Animate runs before the ground ray below, so the Grounded parameter it sends is the
		// value from the previous frame.
		Animate();

        // The ray starts 1 unit above the pivot and reaches 1.1 units down. Only colliders tagged
        // Ground or Socle count as ground.
        if(Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), -transform.up, 1.1f, 9))
        {
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), -transform.up, 1.1f, 9);
            if(hit.collider != null && hit.collider.tag == "Ground" || hit.collider != null && hit.collider.tag == "Socle")
            {
                _isGounded = true;
                hitCollider = hit.collider;
				// Pushing the stick below -0.8 on a one-way platform turns its effector 180
				// degrees so the player drops through. Orientation.ResetPlatform sets it back
				// after 0.5 seconds.
				if (GamePad.GetState(_myPlayerIndex).ThumbSticks.Left.Y < -0.8f && _isGounded)
				{
					if (hit.collider.GetComponent<PlatformEffector2D>() != null)
					{
						hit.collider.GetComponent<PlatformEffector2D>().rotationalOffset = 180f;
						hit.collider.GetComponent<Orientation>().StartCoroutine("ResetPlatform");
					}
				}
                                
			}
			else
			{
				_isGounded = false;
			}
        }
        else
        {
            _isGounded = false;
        }

        
        // Health is clamped to the range 0 to _maxHealth, and the bar's parent is hidden while
        // health is full.
        if (health <= 0)
        {
            health = 0;
            _isDead = true;
        }
        if (health >= _maxHealth)
        {
            health = _maxHealth;
            _healthBar.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _healthBar.transform.parent.gameObject.SetActive(true);
        }

        _healthBar.fillAmount = health / _maxHealth;
        if (!_isDead)
        {
            // Stored here and applied as force in FixedUpdate.
            _myControllerAxis = new Vector2(GamePad.GetState(_myPlayerIndex).ThumbSticks.Left.X, GamePad.GetState(_myPlayerIndex).ThumbSticks.Left.Y);




            // Stick values between -0.1 and 0.1 keep the last facing. Turning 180 degrees on y
            // flips transform.right, which every attack ray uses.
            if (GamePad.GetState(_myPlayerIndex).ThumbSticks.Left.X < -0.1f)
            {
                transform.eulerAngles = new Vector3(0, 180, 0);
            }
            if (GamePad.GetState(_myPlayerIndex).ThumbSticks.Left.X > 0.1f)
            {
                transform.eulerAngles = new Vector3(0, 0, 0);
            }



            // DropOnPress only acts once the item is dropable, so the press that picked it up does
            // not drop it.
            if (_inputManager.Pressed(_inputManager._state[((int)_myPlayerIndex)].Buttons.B, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.B) )
            {
                if(child != null) 
                {
                    DropOnPress();
                }
            }

            // After a drop, releasing B makes the item pickable again and clears child.
            if (_inputManager.Released(_inputManager._state[((int)_myPlayerIndex)].Buttons.B, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.B))
            {
                if (child != null)
                {
                    DropOnRelease();
                }
            }
        }
        else
        {
            if(!_stopDead)
            {
                _stopDead = true;
                // Calling both in a row runs the whole drop cycle at once, but only if the item
                // has already become dropable.
                if(_myState != State.Hand)
                {
                    DropOnPress();
                    DropOnRelease();
                }
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(false);
			}

            // Revival needs a Y release while SafeZone._isPlug is true. It restores full health
            // and both children and moves the player to the zone's position.
            if (_inputManager.Released(_inputManager._state[((int)_myPlayerIndex)].Buttons.Y, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.Y))
            {
                if (_mySafeZone._isPlug)
                {
                    _isDead = false;
                    _stopDead = false;
                    health = _maxHealth;
					transform.GetChild(0).gameObject.SetActive(true);
					transform.GetChild(2).gameObject.SetActive(true);
					transform.position = _mySafeZone.transform.position;
                }
            }
        }
     

    }
    /// <summary>
    /// Shows the item's hidden child, makes it dynamic with the player's velocity, unparents it and
    /// empties the hand. child stays set until DropOnRelease.
    /// </summary>
    void DropOnPress()
    {
        if (_myState != State.Hand && child.GetComponent<PickUpManager>()._pickable == false && child.GetComponent<PickUpManager>()._dropable == true)
        {

            child.GetChild(0).gameObject.SetActive(true);
            child.GetComponent<PickUpManager>()._dropable = false;
            child.GetComponent<PickUpManager>()._myRigidBody.bodyType = RigidbodyType2D.Dynamic;
			child.GetComponent<Rigidbody2D>().velocity = _myRigidBody.velocity;
			child.GetComponent<PickUpManager>().transform.parent = null;
             _myState = State.Hand;
        }
    }
    /// <summary>
    /// Second half of a drop: runs only with an empty hand and an item that is neither pickable nor
    /// dropable, which is the state DropOnPress leaves.
    /// </summary>
    void DropOnRelease()
    {
        if (_myState == State.Hand && child.GetComponent<PickUpManager>()._pickable == false && child.GetComponent<PickUpManager>()._dropable == false)
        {
            child.GetComponent<PickUpManager>()._pickable = true;
			child = null;
        }
    }

	private void FixedUpdate()
	{
			// The old state must move to _prevState before the new one is read. Update then sees
			// the pair as the latest FixedUpdate left it.
			_inputManager._prevState[(int)_myPlayerIndex] = _inputManager._state[(int)_myPlayerIndex];
			_inputManager._state[(int)_myPlayerIndex] = GamePad.GetState(_myPlayerIndex);

		if (!_isDead)
		{
			if(_myRigidBody != null)
			{
				// Horizontal stick force applies every step; vertical stick force applies only
				// while grounded.
				_myRigidBody.AddForce(Vector2.right * _myControllerAxis.x * _mySpeedForce);

				if (_isGounded)
				{
					_myRigidBody.AddForce(Vector2.up * _myControllerAxis.y * _mySpeedForce);
				}

				if ( _inputManager.Pressed(_inputManager._state[((int)_myPlayerIndex)].Buttons.A, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.A))
				{
					if (_isGounded)
					{
						// A jump needs a fresh A press while grounded; it adds one upward impulse
						// and fires the Jump trigger.
						_myRigidBody.AddForce(Vector2.up * _myJumpForce, ForceMode2D.Impulse);
						_MyAnimator.SetTrigger("Jump");
					}
				}


				// The Hit animation always plays. The effect depends on _myState: Hand only knocks
				// back the first zombie in reach, Axe or Hammer also hurts every zombie in reach,
				// and Fire hurts the first zombie along a longer ray. Home and DeadPlayer do
				// nothing more.
				if (_inputManager.Pressed(_inputManager._state[((int)_myPlayerIndex)].Buttons.X, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.X) )
				{
					_MyAnimator.SetTrigger("Hit");

					if(_myState == State.Hand)
					{
						RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), transform.right, 1.5f, _layerMask);

						if (Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), transform.right, 1.5f, _layerMask))
						{
							if (hit.collider != null)
							{
								Debug.Log(hit.collider.name);
								if (hit.collider.GetComponent<ZombiControls>() != null)
								{
									// The knockback is (±1, 1) × 10 by facing. Facing left gives
									// transform.right.x = -1, so the impulse is (-10, 10).
									hit.collider.GetComponent<ZombiControls>()._myRigidBody.AddForce(new Vector2(transform.right.x, Vector2.up.y) * 10, ForceMode2D.Impulse);
									hit.collider.GetComponentInChildren<Animator>().SetTrigger("GetHit");
								}
							}
						}
					}

					if (_myState == State.Axe || _myState == State.Hammer)
					{
						// RaycastAll returns every collider within 1.5 units, so one swing takes
						// 25 health from each zombie in reach.
						RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(transform.position.x, transform.position.y + 1), transform.right, 1.5f ,_layerMask);

						if (Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), transform.right, 1.5f, _layerMask))
						{
							foreach (RaycastHit2D hit in hits)
							{
								if (hit.collider != null)
								{
									if (hit.collider.GetComponent<ZombiControls>() != null)
									{
										hit.collider.GetComponent<ZombiControls>()._myRigidBody.AddForce(new Vector2(transform.right.x, Vector2.up.y) * 10, ForceMode2D.Impulse);
										hit.collider.GetComponent<ZombiControls>().health -= 25;
										hit.collider.GetComponentInChildren<Animator>().SetTrigger("GetHit");
									}
								}
							}
						}
					}

					if (_myState == State.Fire)
					{
						// Fire reaches 25 units and takes 50 health from the first zombie hit.
						RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), transform.right, 25, _layerMask);
						ShootLaserFromTargetPosition(new Vector2(transform.position.x, transform.position.y + 1.5f ), transform.right, 25);
						StartCoroutine("DisableLineRenderer");
						if (Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + 1), transform.right, 25, _layerMask))
						{
							if (hit.collider != null)
							{
								if (hit.collider.GetComponent<ZombiControls>() != null)
								{
									// Moves the laser's last point onto the zombie, 1.5 units
									// above its pivot.
									laserLineRenderer.SetPosition(laserLineRenderer.positionCount - 1, new Vector3(hit.collider.transform.position.x, hit.collider.transform.position.y + 1.5f, 0));

									hit.collider.GetComponent<ZombiControls>()._myRigidBody.AddForce(new Vector2(transform.right.x, Vector2.up.y) * 10, ForceMode2D.Impulse);
									hit.collider.GetComponent<ZombiControls>().health -= 50;
									hit.collider.GetComponentInChildren<Animator>().SetTrigger("GetHit");
								}
							}
						}
					}

				}
			}
		}
	}

    /// <summary>
    /// Shows the laser for 0.05 seconds after each Fire shot.
    /// </summary>
    public IEnumerator DisableLineRenderer()
    {
        laserLineRenderer.enabled = true;

        yield return new WaitForSeconds(0.05f);

        laserLineRenderer.enabled = false;
    }

    /// <summary>
    /// IdleValue runs from 0 for Hand to 4 for Home. DeadPlayer sets nothing, so the previous value
    /// stays. Speed is |vx| / 7, so vx = -3.5 gives 0.5.
    /// </summary>
    public void Animate()
    {
        if(_myState == State.Hand)
        {
            _MyAnimator.SetInteger("IdleValue", 0);
        }
        if(_myState == State.Axe)
        {
            _MyAnimator.SetInteger("IdleValue", 1);
        }
        if (_myState == State.Fire)
        {
            _MyAnimator.SetInteger("IdleValue", 2);
        }
        if (_myState == State.Hammer)
        {
            _MyAnimator.SetInteger("IdleValue", 3);
        }
        if (_myState == State.Home)
        {
            _MyAnimator.SetInteger("IdleValue", 4);
        }

        _MyAnimator.SetBool("Grounded", _isGounded);

        Velocity = _myRigidBody.velocity;

        float _myAbsSpeed = Mathf.Abs(_myRigidBody.velocity.x / 7);

        _MyAnimator.SetFloat("Speed", _myAbsSpeed);
    }

	/// <summary>
	/// A hit takes 40 health and then blocks further hits for _HitSafeTime seconds, 1 by default.
	/// </summary>
	public void ZombiHit()
	{
		if (_canBeHit)
		{
			StartCoroutine("HitSafeTime");
		}
	}

	IEnumerator HitSafeTime()
	{
		health -= 40;
		_canBeHit = false;
		yield return new WaitForSeconds(_HitSafeTime);
		_canBeHit = true;
	}

	/// <summary>
	/// Takes 1 health every 0.1 seconds, about 10 per second. It restarts itself by name, so
	/// SafeZone's StopCoroutine("TooFar") ends the chain.
	/// </summary>
	public IEnumerator TooFar()
	{
		health--;
		yield return new WaitForSeconds(0.1f);
		StartCoroutine("TooFar");

	}

	/// <summary>
	/// Gives 2 health every 0.1 seconds, about 20 per second. Update caps it at _maxHealth, and
	/// SafeZone stops it by name on exit.
	/// </summary>
	public IEnumerator InZone()
	{
		health += 2;
		yield return new WaitForSeconds(0.1f);
		StartCoroutine("InZone");

	}

    private void OnTriggerStay2D(Collider2D collision)
    {
		// An X press while holding the hammer repairs the BarikadManager on the collider's parent
		// by 4; any other state damages it by 4. Both are limited by the barricade's repair
		// cooldown.
		if (collision.gameObject.layer == 10)
        {
			if (_inputManager.Pressed(_inputManager._state[((int)_myPlayerIndex)].Buttons.X, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.X) && _myState == State.Hammer)
			{
				collision.GetComponentInParent<BarikadManager>().Repair(4);
			}
			else if (_inputManager.Pressed(_inputManager._state[((int)_myPlayerIndex)].Buttons.X, _inputManager._prevState[((int)_myPlayerIndex)].Buttons.X) && _myState != State.Hammer)
			{
				collision.GetComponentInParent<BarikadManager>().Repair(-4);
			}
		}
	}
}
