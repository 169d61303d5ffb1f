using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The stand-ins' world is global: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each job of ../shared/JOBS.md, played on scene 0 through the start's commands.
/// </summary>
public class JobTests
{
    public JobTests()
    {
        Program.Begin();
    }

    internal static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    internal static PlayerControls Player(int slot)
    {
        GameObject player = Object.FindObjectOfType<InputManager>()._gameManager._players[slot];
        return player == null ? null : player.GetComponent<PlayerControls>();
    }

    internal static T Find<T>(string name) where T : Component
    {
        // Single throws unless exactly one scene object carries the name, so a duplicated name
        // fails the test instead of picking one.
        return Engine.SceneObjects().Single(o => o.name == name).GetComponent<T>();
    }

    /// <summary>
    /// The spawner's first zombie, moved to x on the ground.
    /// </summary>
    internal static ZombiControls Zombi(float x)
    {
        // ZombiesComeToTheZone finds no zombie after 4.9 s and one after 5.1 s. Running 5.05 s
        // therefore lets the first spawn happen before the zombie is placed at height 0.
        Do("run 5.05");
        ZombiControls zombi = Object.FindObjectOfType<ZombiSpawner>().Z.GetComponent<ZombiControls>();
        zombi.transform.position = new Vector3(x, 0);
        return zombi;
    }

    [Fact]
    public void PadsJoinAndLeave()
    {
        // Only pads 1 and 3 are plugged, so slot 1 stays empty. This shows that a player's slot
        // follows its pad, not the order of joining.
        Do("pad 1 on", "pad 3 on", "run 0.1");
        PlayerControls first = Player(0);
        Assert.Equal("Player 1", first.name);
        Assert.Equal(XInputDotNetPure.PlayerIndex.One, first._myPlayerIndex);
        Assert.Equal(-2.5f, first.transform.position.x, 2);
        Assert.Equal(new Color(1, 0, 0), first.GetComponentInChildren<SpriteRenderer>().color);
        Assert.Equal(new Color(0, 1, 0), Player(2).GetComponentInChildren<SpriteRenderer>().color);
        Assert.Null(Player(1));

        Do("pad 1 off", "run 0.1");
        // The old reference is not null itself. It compares equal to null because the player was
        // destroyed when its pad was unplugged.
        Assert.True(first == null);
        // After the pad is plugged back and two runs pass, there is exactly one Player 1, and it
        // is a new object. A rejoin neither brings back the destroyed player nor adds a duplicate.
        Do("pad 1 on", "run 0.1", "run 0.1");
        Assert.Single(Engine.SceneObjects(), o => o.name == "Player 1");
        Assert.True(Player(0) != first);
    }

    [Fact]
    public void RestartAndQuit()
    {
        Do("pad 1 on", "run 0.1");
        PlayerControls before = Player(0);
        // R reloads the scene. The old player is destroyed, and with pad 1 still plugged a new
        // Player 1 is there in the fresh scene.
        Do("key R", "run 0.1");
        Assert.True(before == null);
        Assert.Equal("Player 1", Player(0).name);

        before = Player(0);
        Do("pad 1 press Back", "run 0.05", "pad 1 release Back", "run 0.1");
        Assert.True(before == null);
        Assert.NotNull(Player(0));

        Do("key Escape", "run 1");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void RunAndFace()
    {
        Do("pad 1 on", "run 0.2", "pad 1 stick -1 0", "run 0.5");
        PlayerControls player = Player(0);
        Assert.True(player.transform.position.x < -3);
        Assert.Equal(180, player.transform.eulerAngles.y, 2);
        Animator animator = player._MyAnimator;
        // Speed is the horizontal speed divided by 7. For example, a velocity of -3.5 reads 0.5.
        // The next check wants more than 0.3, so the player must be moving faster than 2.1.
        Assert.Equal(Mathf.Abs(player._myRigidBody.velocity.x) / 7, animator.GetFloat("Speed"), 2);
        Assert.True(animator.GetFloat("Speed") > 0.3f);
        Assert.True(animator.GetBool("Grounded"));
        Assert.Equal(0, animator.GetInteger("IdleValue"));

        Do("pad 1 stick 1 0", "run 0.1");
        Assert.Equal(0, player.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void JumpOnlyFromTheGround()
    {
        Do("pad 1 on", "run 0.2");
        PlayerControls player = Player(0);
        Assert.False(player._MyAnimator.GetBool("Jump"));
        Do("pad 1 press A", "run 0.2", "pad 1 release A", "run 0.05");
        Assert.True(player.transform.position.y > 1);
        Assert.True(player._MyAnimator.GetBool("Jump"));

        float rising = player._myRigidBody.velocity.y;
        // A second press of A in the air must not add lift. The vertical speed must fall below the
        // reading taken just before, so there is no second jump.
        Do("pad 1 press A", "run 0.05");
        Assert.True(player._myRigidBody.velocity.y < rising);
        Do("pad 1 release A", "run 1.5");
        Assert.Equal(0, player.transform.position.y, 1);
    }

    [Fact]
    public void DropThroughThePlatform()
    {
        Do("pad 1 on", "run 0.1");
        PlayerControls player = Player(0);
        PlatformEffector2D effector = Find<PlatformEffector2D>("Platform");
        player.transform.position = new Vector3(-9, 2);
        Do("run 0.5");
        Assert.Equal(1.8f, player.transform.position.y, 1);

        Do("pad 1 stick 0 -1", "run 0.05");
        // Holding the stick down turns the effector to 180. PassPlatform is then called by hand,
        // to show that it alone sets the offset back to 0.
        Assert.Equal(180, effector.rotationalOffset);
        player.PassPlatform();
        Assert.Equal(0, effector.rotationalOffset);

        // The stick stays down for the 0.3 s run, so the player falls below 1.5 and the offset
        // reads 180 again. The next 0.8 s with the stick centred resets it and lands the player on
        // the ground.
        Do("run 0.3", "pad 1 stick 0 0");
        Assert.True(player.transform.position.y < 1.5f);
        Assert.Equal(180, effector.rotationalOffset);
        Do("run 0.8");
        Assert.Equal(0, effector.rotationalOffset);
        Assert.Equal(0, player.transform.position.y, 1);
    }

    [Fact]
    public void PickUpAndDropInTwoStages()
    {
        Do("pad 1 on", "run 0.2", "pad 1 press B", "run 0.1");
        PlayerControls player = Player(0);
        PickUpManager axe = Find<PickUpManager>("Axe");
        Assert.Equal(PlayerControls.State.Axe, player._myState);
        Assert.Equal(1, player._MyAnimator.GetInteger("IdleValue"));
        Assert.True(axe.transform.parent == player._itemLink.transform);
        Assert.True(axe._myRigidBody.isKinematic);
        Assert.False(axe.transform.GetChild(0).gameObject.activeSelf);

        // While B stays held, the axe follows the item link but cannot be dropped. Only releasing
        // B makes it droppable, so one long press cannot both pick it up and drop it.
        Do("pad 1 stick 1 0", "run 0.3");
        Assert.Equal(player._itemLink.transform.position.x, axe.transform.position.x, 3);
        Assert.False(axe._dropable);
        Do("pad 1 release B", "run 0.1");
        Assert.True(axe._dropable);

        // The next press throws it to the right, the way the stick last pointed. It cannot be
        // picked up again until B is released.
        Do("pad 1 press B", "run 0.03");
        Assert.Equal(PlayerControls.State.Hand, player._myState);
        Assert.Null(axe.transform.parent);
        Assert.Equal(RigidbodyType2D.Dynamic, axe._myRigidBody.bodyType);
        Assert.True(axe._myRigidBody.velocity.x > 1);
        Assert.True(axe.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(axe._pickable);
        Do("pad 1 release B", "run 0.1");
        Assert.True(axe._pickable);

        // An item of the dead player's type is held as such, so it can be dropped too.
        axe._itemType = PickUpManager.ItemType.DeadPlayer;
        // Player and axe are put on the same spot with the stick centred, so that the next B press
        // picks the axe up as the dead player's type.
        player.transform.position = axe.transform.position = new Vector3(-3.5f, 0);
        Do("pad 1 stick 0 0", "pad 1 press B", "run 0.1");
        Assert.Equal(PlayerControls.State.DeadPlayer, player._myState);
    }

    [Fact]
    public void FightWithHandAxeAndFire()
    {
        Do("pad 1 on", "pad 4 on");
        // Pad 4 is Player(3). The zombie at 4.2 is within reach of that player's bare hand, and
        // the hit knocks it back without taking any health.
        ZombiControls zombi = Zombi(4.2f);
        Do("pad 4 press X", "run 0.05", "pad 4 release X");
        Assert.Equal(100, zombi.health);
        Assert.True(zombi._myRigidBody.velocity.x > 1);
        Assert.True(zombi._myAnimator.GetBool("GetHit"));
        Assert.True(Player(3)._MyAnimator.GetBool("Hit"));

        zombi.transform.position = new Vector3(10, 0);
        zombi._myRigidBody.velocity = default;
        // Pad 4's player picks up an item and fires. The laser costs the zombie 50, is drawn
        // yellow and ends near the zombie's x of 10, and 0.1 s later it is hidden.
        Do("pad 4 press B", "run 0.1", "pad 4 release B", "pad 4 press X", "run 0.03");
        LineRenderer laser = Player(3).laserLineRenderer;
        Assert.Equal(50, zombi.health);
        Assert.True(laser.enabled);
        Assert.Equal(new Color(1, 1, 0), laser.startColor);
        Assert.InRange(laser.GetPosition(1).x, 9.5f, 10.5f);
        Do("run 0.1");
        Assert.False(laser.enabled);

        zombi.transform.position = new Vector3(-3.6f, 0);
        zombi._myRigidBody.velocity = default;
        // Player 1 takes the axe and taps the stick left for 0.05 s to face the zombie at -3.6.
        // The hit then takes the zombie from 50 to 25.
        Do("pad 1 press B", "run 0.1", "pad 1 release B", "pad 1 stick -0.2 0", "run 0.05", "pad 1 stick 0 0", "pad 1 press X", "run 0.05");
        Assert.Equal(25, zombi.health);
    }

    [Fact]
    public void ZombiesComeToTheZone()
    {
        Do("run 4.9");
        Assert.Null(Object.FindObjectOfType<ZombiControls>());
        Do("run 0.2");
        ZombiControls zombi = Object.FindObjectOfType<ZombiControls>();
        Assert.True(zombi._SafeZoneToFollow == Object.FindObjectOfType<SafeZone>().transform);
        float start = zombi.transform.position.x;
        Do("run 2");
        Assert.InRange(start - zombi.transform.position.x, 0.55f, 1.45f);
        Assert.True(zombi._myAnimatedSprite.flipX);
        Assert.False(zombi._healthBar.transform.parent.gameObject.activeSelf);

        zombi.health = 40;
        Do("run 0.05");
        Assert.True(zombi._healthBar.transform.parent.gameObject.activeSelf);
        // At health 40 the bar shows and fills 40 / 100 = 0.4. At health 0 the zombie is destroyed
        // within 0.05 s.
        Assert.Equal(0.4f, zombi._healthBar.fillAmount, 3);
        zombi.health = 0;
        Do("run 0.05");
        Assert.True(zombi == null);
    }

    [Fact]
    public void ZombiesAttackPlayersAndTheBarricade()
    {
        Do("pad 1 on");
        // The zombie at -2 is next to the player at -2.5. Within 0.05 s it leaves the player at 60
        // to 62 health and knocks them to the left.
        ZombiControls zombi = Zombi(-2);
        PlayerControls player = Player(0);
        Do("run 0.05");
        Assert.InRange(player.health, 60, 62);
        Assert.True(player._myRigidBody.velocity.x < -1);

        BarikadManager barricade = Object.FindObjectOfType<BarikadManager>();
        zombi.transform.position = new Vector3(8.8f, 0);
        Do("run 0.3");
        Assert.Equal(170, barricade.health);
        Assert.True(zombi._myRigidBody.velocity.x > 1);
        Assert.True(barricade._myParticulSystem.activeSelf);
    }

    [Fact]
    public void BarricadeIsDamagedByHandAndRepairedWithTheHammer()
    {
        Do("pad 1 on", "run 0.1");
        PlayerControls player = Player(0);
        BarikadManager barricade = Object.FindObjectOfType<BarikadManager>();
        player.transform.position = new Vector3(7, 0);
        // One hand hit from x 7 leaves the barricade at 196 even after a full second, so it loses
        // health per hit rather than over time.
        Do("run 0.1", "pad 1 press X", "run 0.05", "pad 1 release X", "run 1");
        Assert.Equal(196, barricade.health);

        Find<PickUpManager>("Hammer").transform.position = new Vector3(7, 0);
        Do("run 0.05", "pad 1 press B", "run 0.1", "pad 1 release B", "pad 1 press X", "run 0.05");
        Assert.Equal(PlayerControls.State.Hammer, player._myState);
        Assert.Equal(200, barricade.health);
    }

    [Fact]
    public void HomeChargesOnTheSocleDrainsOffItAndPushesZombies()
    {
        SafeZone zone = Object.FindObjectOfType<SafeZone>();
        Do("pad 2 on", "run 1.1");
        Assert.Equal(60, zone._charge);
        Assert.True(zone._isPlug);
        Do("run 0.5");
        Assert.InRange(zone._myRigidbody.radius, 5.2f, 5.5f);
        Assert.True(zone._mySprite.localScale.x > 0.5f);

        // Picking up Home unplugs the zone, which then follows Home's x. A zombie placed 1.5
        // beyond it is pushed away, and the charge drains while the zone is off the socle.
        Do("pad 2 press B", "run 0.1", "pad 2 release B", "run 0.1");
        PickUpManager home = Find<PickUpManager>("Home");
        Assert.Equal(PlayerControls.State.Home, Player(1)._myState);
        Assert.False(zone._isPlug);
        Assert.Equal(home.transform.position.x, zone.transform.position.x, 2);
        float charge = zone._charge;
        ZombiControls zombi = Zombi(home.transform.position.x + 1.5f);
        Do("run 0.05");
        Assert.True(zone._charge < charge);
        Assert.True(zombi._myRigidBody.velocity.x > 1);

        charge = zone._charge;
        // B is pressed without a release, which drops Home. After 1.6 s it is plugged on the socle
        // again and charging.
        Do("pad 2 press B", "run 1.6");
        Assert.True(zone._isPlug);
        Assert.True(zone._charge > charge);
    }

    [Fact]
    public void ZoneHealsInsideAndHurtsOutside()
    {
        Do("pad 1 on", "run 0.1");
        PlayerControls player = Player(0);
        // At x -15 the player is outside the zone and loses about 10 health in 1 s. The bar then
        // reads health / 100, for example 0.9 at 90.
        player.transform.position = new Vector3(-15, 0);
        Do("run 1");
        Assert.InRange(player.health, 89, 91);
        Assert.True(player._healthBar.transform.parent.gameObject.activeSelf);
        Assert.Equal(player.health / 100, player._healthBar.fillAmount, 2);

        player.transform.position = new Vector3(-2.5f, 0);
        Do("run 0.5");
        Assert.InRange(player.health, 96, 102);
        Do("run 0.5");
        Assert.False(player._healthBar.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void DeathDropsTheItemAndReviveNeedsThePluggedHome()
    {
        Do("pad 1 on", "pad 2 on", "run 0.1", "pad 1 press B", "run 0.1", "pad 1 release B", "run 0.1");
        PlayerControls player = Player(0);
        PickUpManager axe = Find<PickUpManager>("Axe");
        player.health = 0;
        Do("run 0.05");
        Assert.True(player._isDead);
        Assert.Equal(PlayerControls.State.Hand, player._myState);
        Assert.Null(axe.transform.parent);
        Assert.True(axe._pickable);
        Assert.False(player.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(player.transform.GetChild(2).gameObject.activeSelf);

        // While player 2 carries Home the zone is unplugged, and pressing Y as the dead player 1
        // does nothing.
        Do("pad 2 press B", "run 0.1", "pad 1 press Y", "run 0.05", "pad 1 release Y", "run 0.05");
        Assert.True(player._isDead);

        // A fresh B press drops Home, and 1.1 s on the socle plugs the zone. Only then does Y
        // revive player 1, with full health, at the zone's centre.
        Do("pad 2 release B", "run 0.1", "pad 2 press B", "run 0.1", "pad 2 release B", "run 1.1");
        Assert.True(Object.FindObjectOfType<SafeZone>()._isPlug);
        Do("pad 1 press Y", "run 0.05", "pad 1 release Y", "run 0.05");
        Assert.False(player._isDead);
        Assert.True(player.health >= 100);
        Assert.True(player.transform.GetChild(0).gameObject.activeSelf);
        float centre = Object.FindObjectOfType<SafeZone>().transform.position.x;
        Assert.InRange(player.transform.position.x, centre - 0.1f, centre + 0.1f);
    }

    [Fact]
    public void LastSocleReloadsTheScene()
    {
        // At (-18, 0.5) the player reaches the last socle, which reloads the scene. The old player
        // is destroyed and a new one stands at x -2.5.
        Do("pad 1 on", "run 0.1");
        PlayerControls player = Player(0);
        player.transform.position = new Vector3(-18, 0.5f);
        Do("run 0.1");
        Assert.True(player == null);
        Assert.Equal(-2.5f, Player(0).transform.position.x, 1);
    }

    [Fact]
    public void PickupsSpinUnlessStopped()
    {
        AnimeRotation spin = Find<PickUpManager>("Axe").GetComponentInChildren<AnimeRotation>();
        Do("run 0.05");
        float angle = spin.transform.eulerAngles.y;
        Do("run 0.1");
        // The expected turn over the 0.1 s run is 6 * RotateSpeed. After StopRotation is set, a
        // further 0.1 s leaves the angle where it was.
        Assert.Equal(angle + 6 * spin.RotateSpeed, spin.transform.eulerAngles.y, 2);
        spin.StopRotation = true;
        Do("run 0.1");
        Assert.Equal(angle + 6 * spin.RotateSpeed, spin.transform.eulerAngles.y, 2);
    }
}
