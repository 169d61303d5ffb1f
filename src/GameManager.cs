using UnityEngine;

/// <summary>
/// Holds per-player data indexed by controller slot 0..3; _playerSpawns and _colors need four
/// entries each.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject[] _players;

    public GameObject[] _playerSpawns;

    public Color[] _colors;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
