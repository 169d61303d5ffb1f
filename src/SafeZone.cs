/*
 * Follows _objectToFollow each physics step and keeps a charge between 0 and 100 that sets the
 * size of its circle trigger and sprite. Two self-restarting coroutines change the charge. Consume
 * lowers it by 1 every 2 seconds and marks the zone unplugged; Loading raises it by 10 every
 * second and marks it plugged. Each stops the other when it starts. Socle and PickUpManager switch
 * between them, and PlayerControls needs _isPlug for revival. Players who enter the trigger heal
 * through InZone; leaving switches them to TooFar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SafeZone : MonoBehaviour
{

    public GameObject _objectToFollow;

    public CircleCollider2D _myRigidbody;
    public Transform _mySprite;

    public float _charge;

    /// <summary>
    /// Read by PlayerControls: a dead player can only revive while this is true.
    /// </summary>
    public bool _isPlug =true;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("Consume");
    }

    // Update is called once per frame
    void Update()
    {

        // Keeps the charge between 0 and 100 before it drives the radius below.
        if (_charge > 100)
        {
            _charge = 100;
        }
        if (_charge <= 0)
        {
            _charge = 0;
        }

        // Radius eases toward charge / 10 and scale eases toward radius / 10, each by 0.01 per
        // frame. Example: a charge of 50 settles at radius 5 and scale 0.5.
        _mySprite.localScale = Vector3.MoveTowards(_mySprite.localScale, new Vector3(_myRigidbody.radius/10, _myRigidbody.radius/10, 1), 0.01f);
        _myRigidbody.radius = Mathf.MoveTowards(_myRigidbody.radius, _charge/10, 0.01f     );

    }

    private void FixedUpdate()
    {
        transform.position = _objectToFollow.transform.position;
    }

    public IEnumerator  Consume()
    {
       // Sets the flag on the SafeZone that FindObjectOfType returns and stops any Loading chain
       // before draining.
       FindObjectOfType<SafeZone>()._isPlug = false;
        StopCoroutine("Loading");
        yield return new WaitForSeconds(2);
        _charge--;
        StartCoroutine("Consume");
    }

    /// <summary>
    /// Adds 10 charge per second until Consume stops it.
    /// </summary>
    public IEnumerator Loading()
    {
        FindObjectOfType<SafeZone>()._isPlug = true;
        StopCoroutine("Consume");
        yield return new WaitForSeconds(1);
        _charge += 10;
        
        Debug.Log("Charge +2");
        StartCoroutine("Loading");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.GetComponent<PlayerControls>() != null)
        {
            // Entering the zone stops health loss and starts healing on that player; leaving does
            // the reverse.
            collision.GetComponent<PlayerControls>().StopCoroutine("TooFar");
            collision.GetComponent<PlayerControls>().StartCoroutine("InZone");
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<PlayerControls>() != null)
        {
            collision.GetComponent<PlayerControls>().StopCoroutine("InZone");
            collision.GetComponent<PlayerControls>().StartCoroutine("TooFar");
        }
    }
}
