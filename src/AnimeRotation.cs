using UnityEngine;

/// <summary>
/// Spins around the Y axis every frame unless StopRotation is set; the speed is degrees per frame,
/// so it depends on frame rate.
/// </summary>
public class AnimeRotation : MonoBehaviour
{
    public float RotateSpeed = 1;

    public bool StopRotation;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(!StopRotation)
        transform.Rotate(new Vector3(0,RotateSpeed, 0) );
    }
}
