/*
 * Plays the game end to end through Game.Run commands and checks the status line, the blocks in
 * the scene, the saved PlayerPrefs and the console lines the stubs print. The constructor gives
 * each test a new temporary working directory, so playerprefs.txt and screenshots start empty, and
 * it sends the console to output. Start saves the wanted level under LEVEL and then builds the
 * scene. Parallel runs are off because the engine, input and console are static and shared.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game in a folder of its own and plays it through the example's commands.
public class GameTests
{
    StringWriter output = new();

    public GameTests()
    {
        Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
        Console.SetOut(output);
    }

    static string Start(int level = 1)
    {
        PlayerPrefs.SetInt("LEVEL", level);
        Game.Build();
        return Game.Status();
    }

    static Block[] Blocks => Object.FindObjectsOfType<Block>();
    static GameManager Gm => GameManager.instance;
    static string Run(string command) => Game.Run(command);

    [Fact]
    public void LaunchShowsTheSavedLevelAndStartsTheAds()
    {
        Game.Build();
        int total = Blocks.Length;
        // A fresh launch counts 0 of all blocks and leaves the player where Build put it, x 0, z
        // -11.
        Assert.Equal($"level 1 | 0/{total} | progress 0.00 | player 0.00 -11.00 | blocks {total} | shown: start bomb", Game.Status());
        Assert.Contains("banner at the bottom", output.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("HAS_ACCEPTED_GDPR", 0));
        // 1794 frames after launch ads are not yet allowed, and twelve frames more they are.
        Run("wait 29.9");
        Assert.False(AdManager.instance.canShowAd());
        Run("wait 0.2");
        Assert.True(AdManager.instance.canShowAd());
    }

    [Fact]
    public void NormalLevelPlacesShapesApartInsideTheField()
    {
        Start(2);
        Assert.True(Blocks.Length >= 21);
        Assert.Equal($"0/{Blocks.Length}", Gm.scoreText.text);
        Assert.Equal(Gm.colorList[1], Gm.blockMaterial.color);
        foreach (var a in Blocks)
        {
            var p = new Vector2(a.transform.position.x, a.transform.position.z);
            // The field in x and z is -3.4 to 3.4 by -9.9 to -1.6; blocks of different shapes stay
            // at least half a unit apart.
            Assert.InRange(p.x, -3.4f, 3.4f);
            Assert.InRange(p.y, -9.9f, -1.6f);
            Assert.All(Blocks.Where(b => b.transform.parent != a.transform.parent),
                b => Assert.True(Vector2.Distance(p, new Vector2(b.transform.position.x, b.transform.position.z)) >= 0.5f));
        }
    }

    [Fact]
    public void AnimatedLevelsTurnOrMoveEachActiveShapeOnce()
    {
        Start(3);
        var seen = new AnimationType[2];
        for (int i = 0; i < 2; i++, Run("key r"))
        {
            seen[i] = Object.FindObjectsOfType<ActiveShape>().Single().animationType;
            if (seen[i] == AnimationType.ROTATE)
            {
                // The rightmost block is the cross's arm end, 2 units out; after 1.375 s of
                // turning it must lie on the centre's x, about 2 units from z -5.75.
                var tip = Blocks.OrderBy(b => b.transform.position.x).Last().transform;
                Run("wait 1.375");
                Assert.InRange(tip.position.x, -0.1f, 0.1f);
                Assert.InRange(Math.Abs(tip.position.z + 5.75f), 1.9f, 2.1f);
                continue;
            }
            // Blocks above z -5 are the upper row at world z -3; they must reach about -1.75 after
            // 1.5 s and be below -2 three seconds on.
            var top = Blocks.Where(b => b.transform.position.z > -5).ToArray();
            Run("wait 1.5");
            Assert.All(top, b => Assert.InRange(b.transform.position.z, -1.85f, -1.65f));
            Run("wait 3");
            Assert.All(top, b => Assert.True(b.transform.position.z < -2));
        }
        Assert.NotEqual(seen[0], seen[1]);
    }

    [Fact]
    public void DragMovesThePlayerByTheFingerOnTheGroundOnly()
    {
        Start();
        // Pixel 300,950 maps to z -0.125, past the ground's far edge at -0.5, so the drag misses
        // the ground and the player stays.
        Run("press 300 950");
        Assert.Contains("player 0.00 -11.00", Run("move 380 950"));
        Assert.Contains("start", Run("release"));
        Assert.DoesNotContain("start", Run("press 300 80"));
        // Pixel 380,100 is x 1, z -10.75; at 590 the finger is at x 3.625, but the test expects
        // the player to stop at 3.5.
        Assert.Contains("player 1.00 -10.75", Run("move 380 100"));
        Assert.Contains("player 3.50 -10.75", Run("move 590 100"));
        Run("release");
        // Going from level 7 to 8 shows the rate-us popup; while it is up a drag is expected to
        // leave the player still.
        PlayerPrefs.SetInt("LEVEL", 7);
        Assert.Contains("rateus", Run("key n"));
        Run("press 300 80");
        Assert.Contains("player 0.00 -11.00", Run("move 300 300"));
    }

    [Fact]
    public void TouchedBlockIsClearedOnceWithAHitParticle()
    {
        Start();
        int total = Blocks.Length;
        // The look answer reads player, its pixel, |, blocks, so word 4 is the first block's
        // pixel.
        var block = Run("look").Split(' ')[4];
        Run("press 300 80");
        Run("move " + block.Replace(',', ' '));
        int cleared = total - Blocks.Length;
        Assert.Equal($"{cleared}/{total}", Gm.scoreText.text);
        Assert.Equal(cleared / (float)total, Gm.pFg.fillAmount, 4);
        Assert.DoesNotContain($" {block} ", Run("look").Split('|')[1] + " ");
        Assert.NotEmpty(Object.FindObjectsOfType<ParticleManager>());
        Run("wait 1.1");
        Assert.Empty(Object.FindObjectsOfType<ParticleManager>());
        // Destroy waits for the end of the frame, so both calls reach the same block, and the
        // score must rise by one only.
        Blocks[0].destroyBlock();
        Blocks[0].destroyBlock();
        Assert.Equal($"{cleared + 1}/{total}", Gm.scoreText.text);
    }

    [Fact]
    public void BlocksPushedOffTheFieldSnapBack()
    {
        Start(3);
        if (Object.FindObjectsOfType<ActiveShape>().Single().animationType == AnimationType.ROTATE)
        {
            Run("key r");
        }
        for (int i = 0; i < 8; i++)
        {
            Run("wait 0.5");
            Assert.All(Blocks, b => Assert.InRange(b.transform.position.z, -10.12f, -1.38f));
        }
    }

    [Fact]
    public void SweepingTheFieldCompletesTheLevel()
    {
        Start();
        // Zigzags in rows 40 pixels, half a unit, apart: x flips between 20 and 580 and each side
        // steps up 40 pixels, until no block is left.
        int total = Blocks.Length, x = 20;
        Run("press 300 80");
        var status = Run("move 20 160");
        for (int y = 160; y <= 840 && !status.Contains("blocks 0"); y += 40)
        {
            Run($"move {x = 600 - x} {y}");
            status = Run($"move {x} {y + 40}");
        }
        Assert.Contains($"{total}/{total} | progress 1.00 | player", status);
        Assert.EndsWith("blocks 0 | shown: bomb | confetti", status);
        Assert.Contains("panel", Run("wait 1.3"));
    }

    [Fact]
    public void NextLevelShowsTheRateUsPopupOnceOrAnInterstitial()
    {
        Start(6);
        // From level 6, n reaches 7 without the popup; the bomb and 2 s then bring up the panel,
        // and next reaches level 8, shows the popup and saves 8.
        Assert.DoesNotContain("rateus", Run("key n"));
        Run("click bomb");
        Run("wait 2");
        var status = Run("click next");
        Assert.StartsWith("level 8 | 0/", status);
        Assert.Contains("start rateus bomb", status);
        Assert.Equal(8, PlayerPrefs.GetInt("LEVEL", 1));
        Gm.rateUsPopup.SetActive(false);
        Assert.DoesNotContain("rateus", Run("key n"));
        Assert.DoesNotContain("interstitial", output.ToString());
        // After 40 s more, changing level shows an interstitial and canShowAd is false again.
        Run("wait 40");
        Run("key n");
        Assert.Contains("interstitial shown", output.ToString());
        Assert.False(AdManager.instance.canShowAd());
    }

    [Fact]
    public void RatingOpensTheStorePageAndIsNotAskedAgain()
    {
        Start(7);
        Run("key n");
        Assert.DoesNotContain("rateus", Run("click rate"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.blocks", output.ToString());
        Game.Build();
        Assert.DoesNotContain("rateus", Run("key n"));
    }

    [Fact]
    public void PrivacyButtonOpensThePolicy()
    {
        Start();
        Run("click privacy");
        Assert.Contains("OpenURL https://privacy.example/privacy_policy.docx", output.ToString());
    }

    [Fact]
    public void BombExplodesEveryBlockOneAFrame()
    {
        Start();
        Run("wait 31");
        Run("click bomb");
        Assert.Contains("rewarded video shown", output.ToString());
        int left = Blocks.Length;
        // 0.0167 s rounds to one frame, which clears exactly one block; half a second later none
        // are left.
        Run("wait 0.0167");
        Assert.Equal(left - 1, Blocks.Length);
        Assert.EndsWith("blocks 0 | shown: start bomb | confetti", Run("wait 0.5"));
        Assert.Contains("panel", Run("wait 1.25"));
        Assert.False(AdManager.instance.canShowAd());
    }

    [Fact]
    public void DeveloperKeysShootSaveClearAndRegenerate()
    {
        Start();
        Run("key s");
        Assert.Matches(@"^[0-9.]+\.png$", Path.GetFileName(Directory.GetFiles(".", "*.png").Single()));
        Assert.StartsWith("level 2 |", Run("key n"));
        var old = Blocks;
        Run("key q");
        // After q, r restarts at level 1 with new blocks, and each old block compares equal to
        // null, as destroyed.
        Assert.StartsWith("level 1 |", Run("key r"));
        Assert.All(old, b => Assert.True(b == null));
    }
}
