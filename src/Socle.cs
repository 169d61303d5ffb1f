using UnityEngine;

/// <summary>
/// Charging base for the home. A base marked _isLast reloads scene 0 on any contact.
/// </summary>
public class Socle : MonoBehaviour
{

    public bool _isLoading;

    public bool _isLast;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	private void OnCollisionEnter2D(Collision2D collision)
	{
        if(_isLast)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        if (collision.transform.GetComponent<PickUpManager>() != null && collision.transform.GetComponent<PickUpManager>()._itemType == PickUpManager.ItemType.Home)
        {
            Debug.Log("LOADING");
            // Placing the home on the base starts charging and marks the zone as plugged in.
            FindObjectOfType<SafeZone>().StartCoroutine("Loading");
            FindObjectOfType<SafeZone>()._isPlug = true;
            _isLoading = true;
        }
    }

	private void OnCollisionExit2D(Collision2D collision)
	{
        // The exit counts only for the home item itself, not for a player.
        if (collision.transform.GetComponent<PlayerControls>() == null && collision.transform.GetComponent<PickUpManager>() != null && collision.transform.GetComponent<PickUpManager>()._itemType == PickUpManager.ItemType.Home)
        {
            Debug.Log("NOT LOADING");
            _isLoading = false;
            FindObjectOfType<SafeZone>()._isPlug = false;
            FindObjectOfType<SafeZone>().StartCoroutine("Consume");
        }
    }
}
