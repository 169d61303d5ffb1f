/*
 * Drives the game through JobTests command strings and checks fields to test that barricade
 * sprite, collider and bar follow health, and that zombie hits and repairs are rate-limited.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, where a fault would hide.
/// </summary>
public class RuleTests
{
    public RuleTests()
    {
        // xUnit builds a new instance per test, so Program.Begin runs before every test.
        Program.Begin();
    }

    [Fact]
    public void BarricadeSpriteFollowsHealthBandsAndItsColliderIsOffAtZero()
    {
        BarikadManager barricade = Object.FindObjectOfType<BarikadManager>();
        BoxCollider2D collider = barricade.GetComponent<BoxCollider2D>();
        // The final 10 after 0 checks that the collider comes back on when health rises again.
        foreach ((float health, int sprite) in new[] { (200f, 3), (120f, 2), (50f, 1), (0f, 0), (10f, 1) })
        {
            barricade.health = health;
            JobTests.Do("run 0.02");
            Assert.Same(barricade.Sprites[sprite], barricade._mySprite.sprite);
            Assert.Equal(health > 0, collider.enabled);
            Assert.Equal(health / 200, barricade._healthBar.fillAmount, 3);
        }
    }

    [Fact]
    public void ZombieHitsAndRepairsAreRateLimited()
    {
        JobTests.Do("pad 1 on", "run 0.1");
        PlayerControls player = JobTests.Player(0);
        BarikadManager barricade = Object.FindObjectOfType<BarikadManager>();
        player.transform.position = new Vector3(-15, 0);
        player.ZombiHit();
        player.ZombiHit();
        barricade.ZombiHit();
        barricade.ZombiHit();
        barricade.Repair(-4);
        barricade.Repair(-4);
        Assert.Equal(60, player.health);
        Assert.Equal(166, barricade.health);

        JobTests.Do("run 1.05");
        float health = player.health;
        player.ZombiHit();
        barricade.ZombiHit();
        barricade.Repair(4);
        Assert.Equal(health - 40, player.health);
        // A barricade hit costs 30 (170 to 140 below), so 170 means this hit was still limited
        // after 1.05 s while the repair landed: 166 + 4.
        Assert.Equal(170, barricade.health);

        JobTests.Do("run 1");
        barricade.ZombiHit();
        Assert.Equal(140, barricade.health);
    }
}
