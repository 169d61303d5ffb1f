/*
 * Turns an item into something a player with an empty hand can pick up by pressing B inside its
 * trigger. On pickup the item sets the player's state from its ItemType, parents itself to the
 * player's _itemLink, becomes kinematic and hides its first child. _pickable and _dropable form a
 * cycle shared with PlayerControls. Carried items are neither pickable nor dropable; releasing B
 * makes them dropable. PlayerControls.DropOnPress then clears dropable and unparents the item, and
 * DropOnRelease makes it pickable again. The release step keeps the same B press that picked the
 * item up from dropping it. A Home item also knocks away any zombie that enters its trigger.
 */
using UnityEngine;

public class PickUpManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Each value sets the PlayerControls.State of the same name on pickup.
    /// </summary>
    public enum ItemType
    {
        Axe,
        Fire,
        Hammer,
        Home,
        DeadPlayer
    }

    public ItemType _itemType;

    /// <summary>
    /// True while the item lies free; false from pickup until PlayerControls.DropOnRelease resets
    /// it.
    /// </summary>
    public bool _pickable = true;

    /// <summary>
    /// Becomes true only after B is released while the item is carried; PlayerControls.DropOnPress
    /// drops the item only when this is set.
    /// </summary>
    public bool _dropable;

    public Rigidbody2D _myRigidBody;

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<PlayerControls>() != null)
        {
            if (_pickable)
            {
                if (coll.GetComponent<PlayerControls>()._myState == PlayerControls.State.Hand)
                {
                    if (!_dropable)
                    {
                        // Uses the B edge stored in InputManager for this player's pad index, so
                        // pickup needs a fresh press, not a held button.
                        if (coll.GetComponent<PlayerControls>()._inputManager.Pressed(coll.GetComponent<PlayerControls>()._inputManager._state[((int)coll.GetComponent<PlayerControls>()._myPlayerIndex)].Buttons.B, coll.GetComponent<PlayerControls>()._inputManager._prevState[((int)coll.GetComponent<PlayerControls>()._myPlayerIndex)].Buttons.B))
                        {
                            if (_itemType == ItemType.Axe)
                            {
                                coll.GetComponent<PlayerControls>()._myState = PlayerControls.State.Axe;
                                
                            }
                            else if (_itemType == ItemType.Fire)
                            {
                                coll.GetComponent<PlayerControls>()._myState = PlayerControls.State.Fire;
                            }
                            else if (_itemType == ItemType.Hammer)
                            {
                                coll.GetComponent<PlayerControls>()._myState = PlayerControls.State.Hammer;
                            }
                            else if (_itemType == ItemType.Home)
                            {
                                coll.GetComponent<PlayerControls>()._myState = PlayerControls.State.Home;
                                // Picking up the Home item starts SafeZone.Consume, which marks
                                // the zone unplugged and stops Loading.
                                FindObjectOfType<SafeZone>().StartCoroutine("Consume");
                            }
                            else if (_itemType == ItemType.DeadPlayer)
                            {
                                coll.GetComponent<PlayerControls>()._myState = PlayerControls.State.DeadPlayer;
                            }
                             // The item follows the player's _itemLink. PlayerControls keeps its
                             // transform in child so it can drop it later.
                             this.transform.parent = coll.GetComponent<PlayerControls>()._itemLink.transform;
                            coll.GetComponent<PlayerControls>().child = transform;
                            transform.position = coll.GetComponent<PlayerControls>()._itemLink.transform.position;
                            // Kinematic, so physics does not pull the item away from the hand
                            // while it is carried.
                            _myRigidBody.isKinematic = true;
                            _pickable = false;
                            // The first child stays hidden while carried; DropOnPress turns it
                            // back on.
                            transform.GetChild(0).gameObject.SetActive(false);
                        }
                    }
                }
            }
            // Runs after the pickup block in the same call. It cannot fire on the pickup step,
            // because B was just pressed, not released.
            if (!_pickable)
            {
                if (coll.GetComponent<PlayerControls>()._myState != PlayerControls.State.Hand)
                {
                    if (!_dropable)
                    {
                        if (coll.GetComponent<PlayerControls>()._inputManager.Released(coll.GetComponent<PlayerControls>()._inputManager._state[((int)coll.GetComponent<PlayerControls>()._myPlayerIndex)].Buttons.B, coll.GetComponent<PlayerControls>()._inputManager._prevState[((int)coll.GetComponent<PlayerControls>()._myPlayerIndex)].Buttons.B))
                        {
                            _dropable = true;
                        }
                    }
                }
            }
        }
       
    }

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.GetComponent<ZombiControls>() != null)
		{
			if (_itemType == ItemType.Home)
			{
				// Pushes the zombie away from the item horizontally with a fixed small lift.
				// Example: a zombie 2 units to the right gives (2, 0.3), normalised to about
				// (0.989, 0.148), so the impulse is about (4.94, 0.74).
				Vector2 _dir = new Vector2(collision.transform.position.x - transform.position.x, 0.3f);
				// Expects the zombie's Rigidbody2D on the same GameObject as the collider that
				// entered.
				collision.gameObject.GetComponent<Rigidbody2D>().AddForce(_dir.normalized * 5 , ForceMode2D.Impulse);
			}
		}
	}
}
