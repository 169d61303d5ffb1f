using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets a player drop through a one-way platform by flipping its effector for a short time.
/// </summary>
public class Orientation : MonoBehaviour
{
   


    private PlatformEffector2D _pe2d;

    // Start is called before the first frame update
    void Start()
    {
        _pe2d = GetComponent<PlatformEffector2D>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Restores the effector half a second after PlayerControls flips it to 180 degrees.
    /// </summary>
    public IEnumerator ResetPlatform()
    {
        yield return new WaitForSeconds(0.5f);

        _pe2d.rotationalOffset = 0f;
    }

}
