/*
 * Tests the hazard kits one at a time. Place switches off the kit lying at x 3 and puts a fresh
 * copy of the named jungle kit there. Each test then scripts jumps through Play or moves players
 * by hand, and checks player states, deaths, played sound ids, layers and component values.
 * Several tests call Play.Start again midway to run a second case from a fresh game. Many numbers
 * come from the layout: platforms at x 6 and 12, the gap from x 8 to 10, and the water surface at
 * y -1.2.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Surfaces, enemies and level pieces, met in the hazard kits laid after the first kit.</summary>
public class HazardTests
{
    static readonly PlayerObject.PlayerStates Dead = PlayerObject.PlayerStates.Dead;

    /// <summary>Puts the hazard kit where the first kit lies (x 3), so the first full jumps land on its platforms (x 6 and 12).</summary>
    static GameObject Place(string name)
    {
        // kits[1].junglePlatforms holds the hazard kit prefabs, looked up here by name.
        var kits = Play.Kits();
        // Every root object with Kit in its name lying exactly at x 3 is switched off, so the copy
        // is the only kit there.
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t.parent == null && t.name.Contains("Kit") && t.position.x == 3f) t.gameObject.SetActive(false);
        GameObject kit = Object.Instantiate(kits[1].junglePlatforms.First(k => k.name == name));
        // The copy is switched off while it is moved, so what it does when enabled, such as
        // spawning its obstacles, happens at x 3 and not where it was created.
        kit.SetActive(false);
        kit.transform.position = new Vector3(3f, 0f, 0f);
        kit.SetActive(true);
        return kit;
    }

    static T In<T>(GameObject kit) where T : Component { return kit.GetComponentInChildren<T>(); }

    /// <summary>
    /// Both players must be Dead, not just Dying.
    /// </summary>
    static void BothDead()
    {
        Assert.Equal(Dead, Play.Player(1).currentState);
        Assert.Equal(Dead, Play.Player(2).currentState);
    }

    /// <summary>
    /// Full jumps without a pause pass the hazard kits, all nine over these rounds, and the round
    /// goes on past 600 points through the hard tier's door and bridge.
    /// </summary>
    [Fact]
    public void FullJumpsInTimePassTheHazardKitsToTheHardTiersDoorAndBridge()
    {
        var passed = new System.Collections.Generic.HashSet<string>();
        foreach (int seed in new[] { 1, 2, 4, 5 })
        {
            Play.Start(seed);
            Play.Run("click PlayButton");
            // For each of four seeds, 16 full jumps are made. After each jump, the name is
            // recorded of the one active root kit (an object with an EndPoint child) whose 12-unit
            // span holds player 1's x. Single fails the test if none or several kits match.
            for (int i = 0; i < 16; i++)
            {
                Play.Run("hold 40");
                float x = Play.Player(1).transform.position.x;
                passed.Add(Object.FindObjectsOfType<Transform>().Single(t => t.parent == null && t.Find("EndPoint") != null && t.gameObject.activeSelf
                    && t.position.x <= x && x < t.position.x + 12f).name.Replace("(Clone)", ""));
            }
            // Every run must end with player 1 standing and more than 900 points.
            Assert.Equal(PlayerObject.PlayerStates.Grounded, Play.Player(1).currentState);
            Assert.True(PlayerController.instance.score > 900);
        }
        var kits = Play.Kits();
        // Subset here demands that every hazard kit name and both hard tier pieces were among the
        // kits passed over all seeds.
        Assert.Subset(passed, new System.Collections.Generic.HashSet<string>(kits[1].junglePlatforms.Select(k => k.name)) { "ToHardDoor", "HardBridge" });
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- surfaces

    /// <summary>The front player lands at x 6 and the back one jumps short into the gap after it (x 8 to 10).</summary>
    const string JumpShort = "click PlayButton;hold 40;frames 5;hold 20";

    [Fact]
    public void APlayerInWaterSinksAndHandsOverTheTurnAndBothInWaterDrown()
    {
        Play.Start();
        Place("WaterKit");
        // After 14 frames player 1 is in the water and the turn has passed to player 2, and while
        // a player is under water the SFX category plays at 0.4.
        Play.Run(JumpShort + ";frames 14");
        PlayerObject p1 = Play.Player(1);
        Assert.Equal(PlayerObject.PlayerStates.InWater, p1.currentState);
        Assert.True(Play.Player(2).myTurn);
        Assert.Contains("Splash_In", AudioController.PlayedIds);
        Assert.True(AudioController.IsPlaying("Underwater_Loop"));
        Assert.Equal(0.4f, AudioController.CategoryVolumes["SFX"]);
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "WaterSplash(Clone)");
        float y = p1.transform.position.y;
        // Player 2's hop of 8 also ends in the water. Both drown, player 1 has sunk between 0.2
        // and 1.5 below where it was, player 2 is below the surface at -1.2, and SFX is back at 1.
        Play.Run("hold 8;frames 30");
        BothDead();
        Assert.InRange(p1.transform.position.y, y - 1.5f, y - 0.2f);
        Assert.True(Play.Player(2).transform.position.y < -1.2f);
        Assert.Equal(1f, AudioController.CategoryVolumes["SFX"]);
        Play.Run("frames 150");
        Assert.Equal(GameStates.EOR, GameController.currentState);
        Play.NoErrors();
    }

    [Fact]
    public void QuicksandSwallowsAPlayerOnlyWhenWhollyInside()
    {
        Play.Start();
        // The sand kit's jumping enemy is switched off, so only the quicksand can kill.
        In<JumpingEnemy>(Place("SandKit")).gameObject.SetActive(false);
        Play.Run(JumpShort + ";frames 14");
        Assert.Equal(PlayerObject.PlayerStates.InQuickSand, Play.Player(1).currentState);
        Assert.True(Play.Player(2).myTurn);
        // 30 more frames still leave player 1 in the sand. Within 120 more both are dead, and
        // player 1 has sunk so far that even 1.6 above its position is below y -1.2.
        Play.Run("frames 30");
        Assert.Equal(PlayerObject.PlayerStates.InQuickSand, Play.Player(1).currentState);
        Play.Run("frames 120");
        BothDead();
        Assert.True(Play.Player(1).transform.position.y + 1.6f < -1.2f);
        Play.Run("frames 150");
        Assert.Equal(GameStates.EOR, GameController.currentState);
    }

    [Fact]
    public void LavaBurnsAfterItsTimerAcidAtOnceAndTheSlowMotionZoneFollowsTheFaller()
    {
        Play.Start();
        Place("LavaKit");
        // While player 1 falls toward the lava, time runs at 0.2 and the camera sits 1.75 right of
        // player 1.
        Play.Run(JumpShort + ";frames 10");
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Equal(Play.Player(1).transform.position.x + 1.75f, Camera.main.transform.position.x, 2);
        // The burn comes within 400 frames: both die, player 1 never dropped below y -10, and time
        // is back at full speed.
        Play.Run("frames 400");
        Assert.Contains("Fireball_Enter", AudioController.PlayedIds);
        BothDead();
        Assert.True(Play.Player(1).transform.position.y > -10f);
        Assert.Equal(1f, Time.timeScale);

        Play.Start();
        Place("AcidKit");
        // Acid kills within 20 frames, and a newly placed acid kit's surface is also on the Death
        // layer.
        Play.Run(JumpShort + ";frames 20");
        BothDead();
        Assert.Equal(LayerMask.NameToLayer("Death"), In<EnvironmentWaveSurface>(Place("AcidKit")).gameObject.layer);
    }

    [Fact]
    public void TheWaveHeightFieldFollowsItsWaves()
    {
        Play.Start();
        EnvironmentWaveSurface water = In<EnvironmentWaveSurface>(Place("WaterKit"));
        // The surface's collider fills the gap, x 8 to 10, from y -7.2 up to -1.2.
        Bounds box = water.GetComponent<Collider2D>().bounds;
        Assert.Equal(8f, box.min.x, 3);
        Assert.Equal(-7.2f, box.min.y, 3);
        Assert.Equal(10f, box.max.x, 3);
        Assert.Equal(-1.2f, box.max.y, 3);
        Assert.Equal(LayerMask.NameToLayer("Water"), water.gameObject.layer);

        // GenerateHeightField(0.5) is expected to give 8 samples at x = 2i/7, from 0 to 2. Each
        // sample's height is 0.1·sin((x + 0.5)·π), so sample 0 is 0.1·sin(0.5π) = 0.1.
        water.GenerateHeightField(0.5f);
        Assert.Equal(8, water.heightFieldSize);
        float f = 2f * Mathf.PI / 2f;
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(2f * i / 7f, water.waveX[i], 4);
            Assert.Equal(0.1f * Mathf.Sin(water.waveX[i] * f + 0.5f * f), water.waveY[i], 4);
        }
        // Halfway between samples 3 and 4 the height is their mean when the second argument is
        // false, and sample 3's value when it is true. x 5 lies past the samples and gives 0.
        float x = (water.waveX[3] + water.waveX[4]) / 2f;
        Assert.Equal((water.waveY[3] + water.waveY[4]) / 2f, water.SurfaceHeight(x, false), 4);
        Assert.Equal(water.waveY[3], water.SurfaceHeight(x, true), 4);
        Assert.Equal(0f, water.SurfaceHeight(5f, false));

        // A still wave (no amplitude) beside it moves no sample.
        water.waves.Add(new EnvironmentWaveSurface.WaveData { waveLength = 2f, amplitude = 0f, speed = 1f });
        water.GenerateHeightField(0.5f);
        // Sample 3 still lies at 6/7, about 0.857.
        Assert.Equal(2f * 3 / 7f, water.waveX[3], 4);
    }

    // ---------------------------------------------------------------- enemies

    [Fact]
    public void TheSnakeStrikesAPlayerHoppingShortBesideItAndTheEntranceSetsTheBoulderRolling()
    {
        Play.Start();
        GameObject kit = Place("SnakeKit");
        // One full jump brings the pair to the snake kit, whose entrance sounds the boulder alert
        // and which holds a rolling rock.
        Play.Run("click PlayButton;hold 40");
        Assert.Contains("Enemy_Boulder_Alert", AudioController.PlayedIds);
        Assert.NotNull(In<JungleRollingRock>(kit));
        // A short hop of 15 lands beside the snake: both die, the attack sounds, and exactly one
        // of the two heads is showing.
        Play.Run("frames 5;hold 15;frames 40");
        BothDead();
        Assert.Contains("Enemy_Snake_Attack", AudioController.PlayedIds);
        Assert.True(kit.transform.Find("Snake/RightHead").gameObject.activeSelf ^ kit.transform.Find("Snake/LeftHead").gameObject.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void AKitSpawnsEachObstacleOnceWhenEnabledAndRecyclesItWhenDisabled()
    {
        Play.Start();
        // ObstacleManager index i gives the obstacle named after Obstacles value i, for the first
        // 11 values.
        for (int i = 0; i < 11; i++) Assert.Equal(((Obstacles)i).ToString(), ObstacleManager.instance.GetObstacle(i).name);
        GameObject kit = Place("WaterKit");
        ObstacleSpawner spawner = In<ObstacleSpawner>(kit);
        GameObject fish = In<JumpingEnemy>(kit).gameObject;
        // The fish was already there from the kit's enable, and spawning again still leaves one
        // fish.
        spawner.SpawnObject();
        Assert.Single(kit.GetComponentsInChildren<JumpingEnemy>());
        Play.Run("frames 40");
        Assert.True(fish.transform.position.y > -3f);

        // Disabling the kit hides the fish and moves it back to y -4.5. Enabling the kit again
        // reuses the same fish at the spawner's own position.
        kit.SetActive(false);
        Assert.False(fish.activeSelf);
        Assert.Equal(-4.5f, fish.transform.position.y, 3);
        kit.SetActive(true);
        Assert.Same(fish, In<JumpingEnemy>(kit).gameObject);
        Assert.Equal(Vector3.zero, fish.transform.localPosition);

        ObstacleSpawner dragons = In<ObstacleSpawner>(Place("AcidKit").transform.Find("AcidDragonSpawner").gameObject);
        // Spawning, then switching the parent off and on, twice shows the dragon comes back active
        // each time.
        for (int i = 0; i < 2; i++)
        {
            dragons.SpawnObject();
            Assert.True(dragons.GetComponentInChildren<FlyingDragon>(true).gameObject.activeSelf);
            dragons.transform.parent.gameObject.SetActive(false);
            dragons.transform.parent.gameObject.SetActive(true);
        }
    }

    [Fact]
    public void TriggerSpawnersFireOnceUntilTheirKitIsReused()
    {
        Play.Start();
        GameObject kit = Place("AcidKit");
        ObstacleSpawner dragon = In<ObstacleSpawner>(kit.transform.Find("AcidDragonSpawner").gameObject);
        Assert.Null(In<FlyingDragon>(dragon.gameObject));
        // Moves player 1 into the spawner's trigger at (3.5, 1) for 2 frames and back to the
        // origin for 2, one full entry and exit.
        System.Action enter = () =>
        {
            Play.Player(1).transform.position = new Vector3(3.5f, 1f, 0f);
            Play.Run("frames 2");
            Play.Player(1).transform.position = Vector3.zero;
            Play.Run("frames 2");
        };
        enter();
        GameObject first = dragon.GetCurrentObstacle();
        Assert.NotNull(first);
        // After the dragon is recycled, a second entry spawns nothing. Only switching the kit off
        // and on arms the spawner again, and the pool then hands back the same object.
        PoolManager.Recycle(first);
        enter();
        Assert.Null(dragon.GetCurrentObstacle());

        kit.SetActive(false);
        kit.SetActive(true);
        enter();
        Assert.Same(first, dragon.GetCurrentObstacle());
    }

    [Fact]
    public void FallingRocksAndCrystalsComeDownOnAPlayerLingeringUnderThem()
    {
        Play.Start();
        GameObject kit = Place("CaveKit");
        // After two full jumps the crystal is armed, and within 50 frames both players die. 50
        // more frames give the smash sound, shards within 0.15 of (6, 0, 0), and a crystal with
        // its collider and script off.
        Play.Run("click PlayButton;hold 40;frames 5;hold 40");
        FallingCrystal crystal = kit.GetComponentInChildren<FallingCrystal>(true);
        Assert.True(crystal.enabled);
        Play.Run("frames 50");
        BothDead();
        Play.Run("frames 50");
        Assert.Contains("Crystal_Smash", AudioController.PlayedIds);
        Vector3 shards = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "CrystalShatter(Clone)").transform.position;
        Assert.Equal(new Vector3(6f, 0f, 0f), shards, new System.Func<Vector3, Vector3, bool>((a, b) => (a - b).magnitude < 0.15f));
        Assert.False(crystal.GetComponent<Collider2D>().enabled);
        Assert.False(crystal.enabled);

        Play.Start();
        kit = Place("CaveKit");
        // A third full jump reaches the rock: the cave shakes, the rock's Rotator runs, and within
        // 40 frames both die with player 1 at x 12.
        Play.Run("click PlayButton;hold 40;frames 5;hold 40;frames 5;hold 40");
        Assert.Contains("Cave_Shake", AudioController.PlayedIds);
        Assert.True(In<FallingRock>(kit).GetComponentInChildren<Rotator>().enabled);
        Play.Run("frames 40");
        BothDead();
        Assert.Equal(12f, Play.Player(1).transform.position.x, 1);
    }

    [Fact]
    public void TheCrocSnapsOnlyWhenOpenAndTheFishOnlyInItsWaters()
    {
        Play.Start();
        GameObject kit = Place("CrocKit");
        JungleCrocSnapping croc = In<JungleCrocSnapping>(kit);
        Play.Run("frames 1");
        // The croc is open after one frame. After SetOpen(0), a player held inside at (9, 0.5)
        // lives 30 frames.
        Assert.True(croc.IsOpen);
        croc.SetOpen(0);
        Play.Player(1).transform.position = new Vector3(9f, 0.5f, 0f);
        Play.Run("frames 30");
        Assert.NotEqual(Dead, Play.Player(1).currentState);
        // Two frames at the origin take the player out of the croc before SetOpen(1) and the
        // return to (9, 0.5), which kills.
        Play.Player(1).transform.position = Vector3.zero;
        Play.Run("frames 2");
        croc.SetOpen(1);
        Play.Player(1).transform.position = new Vector3(9f, 0.5f, 0f);
        Play.Run("frames 30");
        BothDead();
        Assert.Contains("Enemy_Croc_Attack", AudioController.PlayedIds);

        Play.Start();
        kit = Place("WaterKit");
        // The fish spares a player at (11, -2) but kills one at (9, -3) within 90 frames.
        Play.Player(1).transform.position = new Vector3(11f, -2f, 0f);
        Play.Run("frames 20");
        Assert.NotEqual(Dead, Play.Player(1).currentState);
        Play.Player(1).transform.position = new Vector3(9f, -3f, 0f);
        Play.Run("frames 90");
        BothDead();
    }

    [Fact]
    public void TheSpiderHoldsAGrabbedPlayerUntilItsTimerKillsBoth()
    {
        Play.Start();
        Place("MovingKit");
        // Player 1 put at (15, -0.5) is grabbed within 2 frames: Dying with its collider off,
        // still Dying 50 frames on, and dead 15 frames later, so the timer ends between 52 and 67
        // frames after placing.
        Play.Player(1).transform.position = new Vector3(15f, -0.5f, 0f);
        Play.Run("frames 2");
        Assert.Equal(PlayerObject.PlayerStates.Dying, Play.Player(1).currentState);
        Assert.False(Play.Player(1).Collider.enabled);
        Play.Run("frames 50");
        Assert.Equal(PlayerObject.PlayerStates.Dying, Play.Player(1).currentState);
        Play.Run("frames 15");
        BothDead();
    }

    [Fact]
    public void EnemiesFollowTheirPathsAndAWarningShowsUntilTheyAreInView()
    {
        Play.Start();
        GameObject kit = Place("SandKit");
        Transform porcupine = In<WaypointNav>(kit).transform;
        float min = float.MaxValue, max = float.MinValue;
        // Over 20 frames the porcupine moves between x 13.6 and 13.9.
        for (int i = 0; i < 20; i++)
        {
            Play.Run("frames 1");
            min = Mathf.Min(min, porcupine.position.x);
            max = Mathf.Max(max, porcupine.position.x);
        }
        Assert.Equal(13.6f, min, 2);
        Assert.Equal(13.9f, max, 2);

        kit = Place("SnakeKit");
        ObstacleSpawner[] spawners = kit.GetComponentsInChildren<ObstacleSpawner>();
        // Without a click on PlayButton the state is not PLAYING. The rock still follows its
        // curve, 0.125 along it after 30 frames, while the dragon holds still until the state is
        // forced.
        foreach (ObstacleSpawner s in spawners) s.SpawnObject();
        Transform rock = In<JungleRollingRock>(kit).transform;
        FlyingDragon dragon = In<FlyingDragon>(kit);
        float x = dragon.transform.position.x;
        Play.Run("frames 6");
        Assert.Contains("Enemy_Boulder_Alert", AudioController.PlayedIds);
        GameObject warning = MonkeyUIController.instance.gameUIController.warning.gameObject;
        Assert.True(warning.activeSelf);
        Play.Run("frames 24");
        Assert.Equal(x, dragon.transform.position.x);
        Assert.Equal(kit.GetComponentInChildren<BezierCurve>().GetPointOnCurve(0.125f).x, rock.position.x, 1);
        GameController.currentState = GameStates.PLAYING;
        Play.Run("frames 1");
        Assert.True(dragon.transform.position.x < x);
        // After 120 more frames the rock's warning is off and its alert has played once. The
        // dragon's alert has played, and the warning is still up.
        Play.Run("frames 120");
        Assert.False(rock.GetComponent<ShowWarning>().enabled);
        Assert.Equal(1, AudioController.PlayedIds.Count(id => id == "Enemy_Boulder_Alert"));
        Assert.Contains("Enemy_Dragon_Alert", AudioController.PlayedIds);
        Assert.True(warning.activeSelf);
    }

    // ---------------------------------------------------------------- level pieces

    [Fact]
    public void AMovingPlatformCarriesThePlayerThatLandsOnIt()
    {
        Play.Start();
        Transform top = In<MovingPlatformTracker>(Place("MovingKit")).transform;
        Play.Run("click PlayButton;hold 40");
        Assert.Equal(PlayerObject.PlayerStates.Grounded, Play.Player(2).currentState);
        // x and platform are taken once player 2 stands on the platform. 90 frames later the
        // platform has moved over 1 unit, and player 2 by the same amount.
        float x = Play.Player(2).transform.position.x, platform = top.position.x;
        Play.Run("frames 90");
        Assert.True(top.position.x > platform + 1f);
        Assert.Equal(x + top.position.x - platform, Play.Player(2).transform.position.x, 2);
        Assert.Equal(PlayerObject.PlayerStates.Grounded, Play.Player(2).currentState);
        Play.NoErrors();
    }

    [Fact]
    public void WobblingPlatformsTipTowardTheRiderAndCrocodilePlatformsOpenUnlessStoodOn()
    {
        Play.Start();
        GameObject kit = Place("WobbleKit");
        Transform plank = In<PlatformWobble>(kit).transform;
        Play.Run("click PlayButton;hold 40;frames 30");
        // The plank tips to 7.5 degrees about z under the rider.
        Assert.Equal(7.5f, plank.eulerAngles.z, 1);

        Play.Start();
        kit = Place("CrocKit");
        GameObject back = In<CrocodileAnimationTimer>(kit).gameObject;
        // With no rider the croc platform is on the Death layer at frame 125 and back on Ground
        // 120 frames later. With player 2 on it at x 15 it stays Ground through 150 frames, while
        // its art sinks and player 2 lives.
        Play.Run("frames 125");
        Assert.Equal(LayerMask.NameToLayer("Death"), back.layer);
        Play.Run("frames 120");
        Assert.Equal(LayerMask.NameToLayer("Ground"), back.layer);
        Play.Player(2).transform.position = new Vector3(15f, 0f, 0f);
        float y = back.transform.Find("CrocArt").position.y;
        Play.Run("frames 150");
        Assert.Equal(LayerMask.NameToLayer("Ground"), back.layer);
        Assert.True(back.transform.Find("CrocArt").position.y < y);
        Assert.NotEqual(Dead, Play.Player(2).currentState);
    }

    [Fact]
    public void TheCaveEntranceChangesSoundAndReverbAndBringsDownItsStalactites()
    {
        Play.Start();
        GameObject kit = Place("CaveKit");
        Transform rubble = kit.transform.Find("Rubble");
        // A hold of 28 brings the players into the cave. Cave ambience plays, the cave snapshot is
        // active, and the camera no longer sits at the players' midpoint plus (1.75, 4, -10).
        Play.Run("click PlayButton;hold 28");
        Assert.Contains("Cave_Ambience", AudioController.PlayedIds);
        Assert.Same(GameController.instance.caveAudioSnapshot, AudioMixerSnapshot.active);
        Vector3 followed = (Play.Player(1).transform.position + Play.Player(2).transform.position) / 2f + new Vector3(1.75f, 4f, -10f);
        Assert.NotEqual(followed, Camera.main.transform.position);
        // Within 60 frames the rubble is on the Death layer and no stalactite is left. Re-enabling
        // the kit puts the rubble back on layer 0.
        Play.Run("frames 60");
        Assert.Equal(LayerMask.NameToLayer("Death"), rubble.gameObject.layer);
        Assert.Equal(0, kit.transform.Find("Stalactites").childCount);
        kit.SetActive(false);
        kit.SetActive(true);
        Assert.Equal(0, rubble.gameObject.layer);
    }

    [Fact]
    public void DeathEffectsTakeTheSurfaceColourAndFloatInWater()
    {
        Play.Start();
        Place("WaterKit");
        // After both drown, player 2's puff takes the water's blue.
        Play.Run(JumpShort + ";frames 14;hold 8;frames 30");
        ParticleSystem puff = Play.Player(2).transform.Find("DeathEffect/Puff").GetComponent<ParticleSystem>();
        Assert.Equal(Color.blue, puff.main.startColor.colorMin);

        ParticleSystem death = Play.Player(2).transform.Find("DeathEffect").GetComponent<ParticleSystem>();
        // One particle at (9, -3) lies in the water, which spans x 8 to 10 below -1.2, and the
        // other at (0, 5) lies outside. After a frame only the first rises, at 0.5.
        death.SetParticles(new[] { new ParticleSystem.Particle { position = new Vector3(9f, -3f, 0f) }, new ParticleSystem.Particle { position = new Vector3(0f, 5f, 0f) } }, 2);
        Play.Run("frames 1");
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[2];
        death.GetParticles(particles);
        Assert.Equal(0.5f, particles[0].velocity.y);
        Assert.Equal(0f, particles[1].velocity.y);
    }

    [Fact]
    public void LevelEffectsFollowTheCameraTimeAndPlace()
    {
        Play.Start();
        Assert.Equal(810, Screen.width);
        Assert.Equal(1440, Screen.height);
        GameObject kit = Place("SnakeKit");
        Transform backdrop = kit.transform.Find("Backdrop");
        Vector3 start = backdrop.position;
        Vector3 camera = Camera.main.transform.position;
        float blend = SkyBoxTile.instance.skyboxMat.GetFloat("_Blend");
        Play.Run("click PlayButton;hold 40;frames 5");
        // The sky moves at -0.25 of the camera's x. The backdrop follows the camera by half in x
        // and a fifth in y, and its particle rate is 10 + 0.5 times its x.
        Assert.Equal(-Camera.main.transform.position.x * 0.25f, SkyBoxTile.instance.transform.localPosition.x, 3);
        Assert.NotEqual(blend, SkyBoxTile.instance.skyboxMat.GetFloat("_Blend"));
        Assert.Equal(start.x + (Camera.main.transform.position.x - camera.x) * 0.5f, backdrop.position.x, 3);
        Assert.Equal(start.y + (Camera.main.transform.position.y - camera.y) * 0.2f, backdrop.position.y, 3);
        Assert.Equal(10f + backdrop.position.x * 0.5f, backdrop.GetComponent<ParticleSystem>().emission.rateOverTime.constant, 3);

        kit = Place("LavaKit");
        // With the lava scaled to 4 the embers start at size 2, and their texture scrolls at 0.2
        // times Time.time.
        kit.transform.Find("Lava").localScale = new Vector3(4f, 4f, 1f);
        Play.Run("frames 1");
        Transform embers = kit.transform.Find("Lava/Embers");
        Assert.Equal(2f, embers.GetComponent<ParticleSystem>().startSize);
        Assert.Equal(0.2f * Time.time, embers.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 3);

        kit = Place("WaterKit");
        // Water meshes draw in queue 3000, and the bubbles start only after 125 frames.
        Assert.All(kit.transform.Find("Water").GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal(3000, r.sharedMaterial.renderQueue));
        ParticleSystem bubbles = kit.transform.Find("Water").GetComponent<ParticleSystem>();
        Assert.False(bubbles.isPlaying);
        Play.Run("frames 125");
        Assert.True(bubbles.isPlaying);
    }

    [Fact]
    public void TheSpareRopesChainTheirPostsAndPullWhenStretched()
    {
        Play.Start();
        GameObject ropes = GameObject.Find("SpareRopes");
        RopeSegment[] posts = ropes.GetComponentsInChildren<RopeSegment>();
        // From post 0 the chain runs through four segments 1.5 apart, each linked both ways, and
        // ends at post 1.
        RopeSegment link = posts[0].connectedTo[0];
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(1.5f, link.distance);
            RopeSegment next = link.connectedTo[1];
            Assert.Same(link, next.connectedTo[0]);
            link = next;
        }
        Assert.Same(posts[1], link);

        // Post 0's spring holds segment 0 and post 1's spring holds segment 3, at 1.5. The line
        // has 6 points, two posts and four segments, and its last point is 1 above post 1.
        SpringJoint2D spring = posts[0].GetComponent<SpringJoint2D>();
        Assert.Equal(1.5f, spring.distance);
        Assert.Equal("Rope Segment (0)", spring.connectedBody.name);
        Assert.Equal("Rope Segment (3)", posts[1].GetComponent<SpringJoint2D>().connectedBody.name);
        LineRenderer line = GameObject.Find("Rope Parent").GetComponent<LineRenderer>();
        Assert.Equal(6, line.positionCount);
        Assert.Equal(posts[1].transform.position + Vector3.up, line.GetPosition(5));

        RopeSegment first = posts[0].connectedTo[0];
        // The first segment, dragged 5 left and stopped, is pulled back right within one frame.
        first.transform.position = posts[0].transform.position - new Vector3(5f, 0f, 0f);
        first.m_rigidBody.velocity = Vector2.zero;
        Play.Run("frames 1");
        Assert.True(first.m_rigidBody.velocity.x > 0f);

        RopeController controller = ropes.GetComponent<RopeController>();
        // A rebuild keeps the 1.5 spacing on posts and segments.
        controller.ropeNeedsUpdate = true;
        Play.Run("frames 1");
        Assert.Equal(1.5f, spring.distance);
        Assert.Equal(1.5f, GameObject.Find("Rope Segment (2)").GetComponent<SpringJoint2D>().distance);
    }
}
