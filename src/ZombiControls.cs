/*
 * Moves the object each physics step toward the assigned target transform at a per-instance speed,
 * turns its sprite to face the target, and shows health on a bar that is hidden at full health. A
 * static counter is raised in Start and lowered in Update when health reaches zero, just before
 * the object is destroyed. Collisions on layer 9 knock the other body away and call its hit
 * handler, while layer 10 collisions call the other object's handler and knock this object back.
 * _SafeZoneToFollow must be assigned before the first FixedUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZombiControls : MonoBehaviour
{
    public Vector2 _myControllerAxis;
    public Transform _SafeZoneToFollow;
    float _Follow;
    public float _FollowValue = 0.5f;
    public float _FollowRnd = 0.2f; 

    public Rigidbody2D _myRigidBody;

    public Vector2 _myVelocity;
    Vector3 prevPos;

    public Animator _myAnimator;
    public SpriteRenderer _myAnimatedSprite;

    public bool _isGounded = true;

    static int ZombiNbr;
    public int publicZombiNbr;

    public float health;
    public float _maxHealth;

    public Image _healthBar;

    public bool _isDead;

    // Start is called before the first frame update
    void Start()
    {
        health = _maxHealth;

        // Gives each instance its own speed: with the defaults 0.5 and 0.2 it falls between 0.3
        // and 0.7 units per second.
        _Follow = _FollowValue + Random.Range(-_FollowRnd, _FollowRnd);

        ZombiNbr++;

    }

    // Update is called once per frame
    void Update()
    {
        publicZombiNbr = ZombiNbr;

        Animate();

        // Clamps health into 0.._maxHealth before the bar fill is computed, so the fill stays
        // between 0 and 1.
        if(health <= 0)
        {
            health = 0;
            _isDead = true;
        }
        if(health >= _maxHealth)
        {
            health = _maxHealth;
        }

        if(!_isDead)
        { 
            _healthBar.fillAmount = health / _maxHealth;
        }
        else
        {
            ZombiNbr--;
            Destroy(this.gameObject);
        }

        if (health >= _maxHealth)
        {
            _healthBar.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _healthBar.transform.parent.gameObject.SetActive(true);
        }
    }

    private void FixedUpdate()
    {
        if (!_isDead)
        {
            if (_myRigidBody != null)
            {
                // At 0.5 speed and a 0.02 s step this moves 0.01 units, and MoveTowards stops at
                // the target rather than passing it.
                float _step = Time.fixedDeltaTime * _Follow;
                Vector3 _position = Vector3.MoveTowards(transform.position, _SafeZoneToFollow.position, _step);
                transform.position = _position;

                // If the x values are equal, flipX keeps its previous value.
                if (transform.position.x < _SafeZoneToFollow.position.x)
                {
                    _myAnimatedSprite.flipX = false;
                }
                else if (transform.position.x > _SafeZoneToFollow.position.x)
                {
                    _myAnimatedSprite.flipX = true;
                }
            }
        }
    }

    public void Animate()
    {
        _myVelocity = _myRigidBody.velocity;

        if((transform.position != prevPos))
        {
            _myAnimator.SetFloat("Speed", 1);
        }

        prevPos = transform.position;
    }

    private void OnCollisionEnter2D(Collision2D collision) {

        if (collision.gameObject.tag == "Ground")
        {
            _isGounded = true;
        }

        if (collision.gameObject.layer == 9)
        {
            _myAnimator.SetTrigger("Hit");
            collision.gameObject.GetComponent<PlayerControls>().ZombiHit();
            // The 0.3 vertical component adds a small upward lift to the horizontal push before
            // normalizing.
            Vector2 _dir = new Vector2(collision.transform.position.x - this.transform.position.x, .3f);
            collision.gameObject.GetComponent<Rigidbody2D>().AddForce(_dir.normalized * 5, ForceMode2D.Impulse);
        }

        if(collision.gameObject.layer == 10)
        {
            _myAnimator.SetTrigger("Hit");
            collision.gameObject.GetComponent<BarikadManager>().ZombiHit();
            // The direction is reversed so that this object is pushed away from the barricade with
            // twice the force used on layer 9.
            Vector2 _dir = new Vector2(this.transform.position.x - collision.transform.position.x, .3f);
            _myRigidBody.AddForce(_dir.normalized * 10, ForceMode2D.Impulse);
        }
    }
}
