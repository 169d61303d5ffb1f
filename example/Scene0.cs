using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 0, built in code where Unity would load a scene file. Every object stands on its
/// position, its colliders above it. From left to right: the last socle, a one-way platform, the
/// hammer, the axe, the home on its socle within the safe zone and the four spawn points, the fire
/// weapon, the barricade and the zombie spawner.
/// </summary>
public static class Scene0
{
    // Layers: 0 ground and socles (the players' ground ray sees 0 and 3), 2 items and the zone,
    // 8 zombies, 9 players, 10 the barricade.
    const int ItemLayer = 2, ZombiLayer = 8, PlayerLayer = 9, BarricadeLayer = 10;

    public static void Build()
    {
        GameObject ground = Make("Ground", 0, -2);
        ground.tag = "Ground";
        Box(ground, 80, 2);
        GameObject platform = Make("Platform", -9, 1.6f);
        platform.tag = "Ground";
        Box(platform, 3, 0.2f);
        platform.AddComponent<PlatformEffector2D>();
        platform.AddComponent<Orientation>();

        GameManager gameManager = Make("GameManager", 0, 0).AddComponent<GameManager>();
        gameManager._playerSpawns = new[] { -2.5f, -1.5f, 2, 3 }.Select((x, i) => Make("Spawn " + (i + 1), x, 0)).ToArray();
        gameManager._colors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0) };
        Make("InputManager", 0, 0).AddComponent<InputManager>()._playersPrefab = Player();

        SocleAt(0);
        SocleAt(-18).GetComponent<Socle>()._isLast = true;
        PickUpManager home = Item("Home", PickUpManager.ItemType.Home, 0, 0.5f, 1, 2.4f);
        GameObject zone = Make("SafeZone", 0, 0.5f);
        zone.layer = ItemLayer;
        SafeZone safeZone = zone.AddComponent<SafeZone>();
        safeZone._myRigidbody = zone.AddComponent<CircleCollider2D>();
        safeZone._myRigidbody.radius = 5;
        safeZone._myRigidbody.isTrigger = true;
        safeZone._mySprite = Child(zone, "Sprite").transform;
        safeZone._mySprite.localScale = new Vector3(0.5f, 0.5f, 1);
        safeZone._mySprite.gameObject.AddComponent<SpriteRenderer>();
        safeZone._objectToFollow = home.gameObject;
        safeZone._charge = 50;

        Item("Hammer", PickUpManager.ItemType.Hammer, -5.5f, 0, 0.6f, 2).transform.GetChild(0).gameObject.AddComponent<AnimeRotation>();
        Item("Axe", PickUpManager.ItemType.Axe, -3.5f, 0, 0.6f, 2).transform.GetChild(0).gameObject.AddComponent<AnimeRotation>();
        Item("Fire", PickUpManager.ItemType.Fire, 4, 0, 0.6f, 2).transform.GetChild(0).gameObject.AddComponent<AnimeRotation>();

        GameObject barricade = Make("Barricade", 8, 0);
        barricade.layer = BarricadeLayer;
        BarikadManager barikadManager = barricade.AddComponent<BarikadManager>();
        Box(barricade, 0.6f, 1.2f);
        GameObject repairZone = Child(barricade, "Repair Zone");
        repairZone.layer = BarricadeLayer;
        Box(repairZone, 3, 2).isTrigger = true;
        barikadManager._mySprite = barricade.AddComponent<SpriteRenderer>();
        barikadManager.Sprites = Enumerable.Range(0, 4).Select(i => new Sprite { name = "Barricade " + i }).ToArray();
        barikadManager._healthBar = HealthBar(barricade, 1.6f);
        barikadManager._myParticulSystem = Child(barricade, "Particles");
        barikadManager._myParticulSystem.SetActive(false);

        ZombiSpawner spawner = Make("ZombiSpawner", 12, 0).AddComponent<ZombiSpawner>();
        spawner.ZombiPrefab = Zombi();
        spawner.SafeZoneToFollow = zone.transform;
    }

    /// <summary>
    /// Child 0 its sprite, child 1 the item link, child 2 the laser, child 3 its health bar.
    /// </summary>
    static GameObject Player()
    {
        GameObject player = Character("Player", PlayerLayer);
        PlayerControls controls = player.AddComponent<PlayerControls>();
        controls._myRigidBody = player.GetComponent<Rigidbody2D>();
        controls._MyAnimator = player.GetComponentInChildren<Animator>();
        controls._itemLink = Child(player, "Item Link", 0.6f, 1);
        controls.laserLineRenderer = Child(player, "Laser").AddComponent<LineRenderer>();
        controls.laserLineRenderer.enabled = false;
        controls._healthBar = HealthBar(player, 2.2f);
        controls._layerMask = 1 << ZombiLayer;
        controls._mySpeedForce = 14;
        controls._myJumpForce = 10;
        controls._maxHealth = 100;
        return player;
    }

    static GameObject Zombi()
    {
        GameObject zombi = Character("Zombi", ZombiLayer);
        ZombiControls controls = zombi.AddComponent<ZombiControls>();
        controls._myRigidBody = zombi.GetComponent<Rigidbody2D>();
        controls._myAnimatedSprite = zombi.GetComponentInChildren<SpriteRenderer>();
        controls._myAnimator = zombi.GetComponentInChildren<Animator>();
        controls._healthBar = HealthBar(zombi, 2.2f);
        controls._maxHealth = 100;
        return zombi;
    }

    /// <summary>
    /// A prefab with a body, a solid box and child 0 its sprite, with an animator.
    /// </summary>
    static GameObject Character(string name, int layer)
    {
        GameObject character = Engine.Prefab(name);
        character.layer = layer;
        Body(character);
        Box(character, 0.8f, 1.8f);
        GameObject look = Child(character, "Sprite");
        look.AddComponent<SpriteRenderer>();
        look.AddComponent<Animator>();
        return character;
    }

    /// <summary>
    /// A body with a solid box, a wider pickup trigger, and child 0 its sprite.
    /// </summary>
    static PickUpManager Item(string name, PickUpManager.ItemType type, float x, float y, float size, float reach)
    {
        GameObject item = Make(name, x, y);
        item.layer = ItemLayer;
        PickUpManager pickUp = item.AddComponent<PickUpManager>();
        pickUp._itemType = type;
        pickUp._myRigidBody = Body(item);
        Box(item, size, size);
        Box(item, reach, 1.5f).isTrigger = true;
        Child(item, "Sprite").AddComponent<SpriteRenderer>();
        return pickUp;
    }

    static GameObject SocleAt(float x)
    {
        GameObject socle = Make("Socle", x, 0);
        socle.tag = "Socle";
        socle.AddComponent<Socle>();
        Box(socle, 2, 0.5f);
        return socle;
    }

    /// <summary>
    /// The bar's fill Image, under a parent that the scripts show and hide.
    /// </summary>
    static Image HealthBar(GameObject owner, float height)
    {
        return Child(Child(owner, "Health Bar", 0, height), "Fill").AddComponent<Image>();
    }

    static Rigidbody2D Body(GameObject o)
    {
        Rigidbody2D body = o.AddComponent<Rigidbody2D>();
        body.drag = 2;
        return body;
    }

    static BoxCollider2D Box(GameObject o, float width, float height)
    {
        BoxCollider2D box = o.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.offset = new Vector2(0, height / 2);
        return box;
    }

    static GameObject Make(string name, float x, float y)
    {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y);
        return o;
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y);
        return child;
    }
}
