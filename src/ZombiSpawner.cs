using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZombiSpawner : MonoBehaviour
{
    public float ZombiPopFreq = 5;
    public GameObject ZombiPrefab;
    public GameObject Z;
    public Transform SafeZoneToFollow;
        // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("Pop");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Waits ZombiPopFreq seconds (5 by default), spawns a zombie under the spawner, then restarts
    /// itself, so spawning repeats indefinitely.
    /// </summary>
    IEnumerator Pop()
    {
        yield return new WaitForSeconds(ZombiPopFreq);
        Z = GameObject.Instantiate(ZombiPrefab, this.transform);
        Z.GetComponent<ZombiControls>()._SafeZoneToFollow = SafeZoneToFollow;
        StartCoroutine("Pop");
    }
}
