/*
 * Tracks up to four XInput gamepads and spawns one player prefab for each connected pad. Each
 * player goes to the matching GameManager spawn point, gets a colour and a name, and is stored in
 * GameManager._players. Start must allocate all the arrays before Init uses them. Update then
 * checks every slot each frame: a new connection calls Init, and a lost connection clears the slot
 * and destroys its player. The _state and _prevState arrays are written by each
 * PlayerControls.FixedUpdate, and Pressed and Released compare them to find button edges.
 */
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour
{
    public GameManager _gameManager;

    public bool[] _connectedControllers;

    public GameObject _playersPrefab;

    public bool[] _playerIndexSet;

    public GamePadState[] _state;
    public GamePadState[] _prevState;

    void Awake()
    {
      
    }

    // Start is called before the first frame update
    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();
        _connectedControllers = new bool[4];
        _playerIndexSet = new bool[4];
        _state = new GamePadState[4];
        _prevState = new GamePadState[4];
        // Replaces GameManager's player array with four empty slots, one per pad index.
        _gameManager._players = new GameObject[4];

        // Spawns players for pads that are already connected when the scene starts.
        Init();


    }

    // Update is called once per frame
    void Update()
    {

        for (int i = 0; i < _connectedControllers.Length; i++)
        {
            if (GamePad.GetState((PlayerIndex)i).IsConnected)
            {
                _connectedControllers[i] = true;
                if (!_playerIndexSet[i])
                {
                    // Init scans all four slots, not only i, and skips any slot that already has a
                    // player.
                    Init();


                }
            }
            else
            {
                _connectedControllers[i] = false;
                // Clearing this flag lets a reconnected pad spawn a fresh player through Init.
                _playerIndexSet[i] = false;

                if (_gameManager._players[i] != null)
                {
                    Destroy(_gameManager._players[i]);
                }
            }
        }

		// Only pad one can reload scene 0, and it reads the live pad state, not the _state array.
		if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
		{

			SceneManager.LoadScene(0);

		}

	}

    private void Init()
    {
        for (int i = 0; i < _connectedControllers.Length; i++)
        {
            if (GamePad.GetState((PlayerIndex)i).IsConnected)
            {
                if (!_playerIndexSet[i])
                {
                    // Index i must exist in both _playerSpawns and _colors for every pad that can
                    // connect.
                    var _player = Instantiate(_playersPrefab, _gameManager._playerSpawns[i].transform.position, _gameManager._playerSpawns[i].transform.rotation);
                    _player.GetComponent<PlayerControls>()._myPlayerIndex = (PlayerIndex)i;
                    _player.GetComponentInChildren<SpriteRenderer>().color = _gameManager._colors[i];
                    // Names are one-based: pad index 0 becomes "Player 1".
                    _player.name = "Player " + (i + 1);

                    _gameManager._players[i] = _player;
                    _playerIndexSet[i] = true;
                }


            }
        }
    }

    /// <summary>
    /// Input Functions
    /// </summary>
    public bool Pressed(ButtonState state, ButtonState prevState)
    {
        bool value;
        if (prevState == ButtonState.Released && state == ButtonState.Pressed)
        {
            value = true;
        }
        else
        {
            value = false;
        }
        return value;
    }

    /// <summary>
    /// Mirror of Pressed: true only on the sample where the button went from pressed to released.
    /// </summary>
    public bool Released(ButtonState state, ButtonState prevState)
    {
        bool value;
        if (prevState == ButtonState.Pressed && state == ButtonState.Released)
        {
            value = true;
        }
        else
        {
            value = false;
        }
        return value;
    }
}
