/*
 * Drives the animal cards and the dino runner through the simulated engine. Each test builds its
 * scene, calls the controllers' tracking and button handlers as the target and the player would,
 * and advances time with Engine.Step and Engine.Run. It then checks animation, sound, particles
 * and positions. The dino tests begin with StartDino, which finds the target, starts the game and
 * steps one frame, so the run is already under way before any assertion.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AnimalsTests : EngineTest
{
    [Fact]
    public void CardRunsOnFoundActsAndResumesItsThemeAfterLoss()
    {
        // Index 0 is the bee card; the cast further down relies on this.
        AnimalsScene.Card bee = AnimalsScene.Build()[0];
        bee.controller.OnTrackingFoundAction();
        Engine.Run(1);
        Assert.True(bee.anim.enabled);
        // One second after the target is found, the theme should have played about one second,
        // checked to two decimal places.
        Assert.Equal(1f, bee.theme.time, 2);

        bee.Act("Trick");
        // Acting hides every button at once, before any frame runs; the animator state is read
        // only after a step.
        Assert.All(bee.buttons, b => Assert.False(b.activeSelf));
        Engine.Step();
        Assert.Equal("t_Trick", bee.State());

        bee.controller.OnTrackingLostAction();
        // While tracking is lost, another second passes but the theme time must stay at pausedAt,
        // so it is paused rather than stopped or rewound.
        float pausedAt = bee.theme.time;
        Engine.Run(1);
        Assert.False(bee.anim.enabled);
        Assert.False(bee.theme.isPlaying);
        Assert.Equal(pausedAt, bee.theme.time);

        bee.controller.OnTrackingFoundAction();
        Engine.Run(0.5f);
        Assert.True(bee.anim.enabled);
        // Playback resumes from pausedAt, so half a second later the time is pausedAt + 0.5.
        Assert.Equal(pausedAt + 0.5f, bee.theme.time, 2);
        ((VS_VC_Bee_ARController)bee.controller).ShowButtons();
        Assert.All(bee.buttons, b => Assert.True(b.activeSelf));
    }

    [Fact]
    public void TrailAndDustFollowTheAnimationEvents()
    {
        AnimalsScene.Card[] cards = AnimalsScene.Build();
        // Card 3 is the ladybug and card 2 is the cat, as the casts require.
        VS_VC_Ladybug_ARController ladybug = (VS_VC_Ladybug_ARController)cards[3].controller;
        VS_VC_Cat_ARController cat = (VS_VC_Cat_ARController)cards[2].controller;
        ladybug.EnableTrail();
        Assert.True(cards[3].trail.activeSelf);
        ladybug.DisableTrail();
        Assert.False(cards[3].trail.activeSelf);
        cat.PlayDustPS();
        Assert.True(cards[2].dust.isPlaying);
        cat.StopDustPS();
        Assert.False(cards[2].dust.isPlaying);
    }

    static DinoScene.World StartDino()
    {
        DinoScene.World w = DinoScene.Build(1);
        w.game.OnTrackingFoundAction();
        w.game.StartGame();
        Engine.Step();
        return w;
    }

    /// <summary>
    /// The lane is the dino's local z (7, 0 or -7). The lean is its local y angle: 90 when
    /// straight, 75 while moving left, 105 while moving right.
    /// </summary>
    static float Z(DinoScene.World w) { return w.dino.transform.localPosition.z; }
    static float Lean(DinoScene.World w) { return w.dino.transform.localEulerAngles.y; }

    [Fact]
    public void LaneChangeMovesAcrossLeaningAndStopsAtTheEdge()
    {
        DinoScene.World w = StartDino();
        w.game.speed = 0;

        w.game.PressButtonLeft();
        // The collider's lane jumps to the target at once, while the body is still on its way:
        // after 0.3 s its z is between 1 and 6.9.
        Assert.Equal(7f, w.dinoBox.center.z);
        Engine.Run(0.3f);
        Assert.InRange(Z(w), 1f, 6.9f);
        Assert.Equal(-10f, w.dino.transform.localPosition.x, 3);
        Assert.Equal(75f, Lean(w), 1);
        // A right press during a lane change is ignored: the target stays 7 and the dino finishes
        // at 7.
        w.game.PressButtonRight();
        Assert.Equal(7f, w.dinoBox.center.z);
        Engine.Run(0.7f);
        Assert.Equal(7f, Z(w));
        Assert.Equal(90f, Lean(w), 1);

        // At the edge lane 7, pressing left again changes nothing.
        w.game.PressButtonLeft();
        Engine.Run(1);
        Assert.Equal(7f, Z(w));
        Assert.Equal(7f, w.dinoBox.center.z);

        // From 7, two right presses go through 0 to -7 and lean 105 while moving, then the dino
        // settles at 90.
        w.game.PressButtonRight();
        Engine.Run(0.3f);
        Assert.Equal(105f, Lean(w), 1);
        Engine.Run(0.7f);
        w.game.PressButtonRight();
        Engine.Run(1);
        Assert.Equal(-7f, Z(w));
        Assert.Equal(-7f, w.dinoBox.center.z);
        Assert.Equal(90f, Lean(w), 1);
    }

    [Fact]
    public void RockWrapsToTheStartAndTakesANewLane()
    {
        DinoScene.World w = StartDino();
        // Moving the dino's box up to y = 100 keeps it away from the rock, so only the rock's
        // wrapping is measured.
        w.dinoBox.center = new Vector3(-10, 100, 0);
        HashSet<float> lanes = new HashSet<float>();
        for (int wraps = 0; wraps < 6; wraps++)
        {
            float x = w.rock.transform.localPosition.x;
            // Steps until the rock's x grows, which means it has wrapped. The 200-frame cap stops
            // a hang if it never wraps.
            for (int frame = 0; frame < 200 && w.rock.transform.localPosition.x <= x; frame++)
            {
                x = w.rock.transform.localPosition.x;
                Engine.Step();
            }
            // A wrapped rock waits hidden at x = 16 on one of the three lanes, then shows and
            // moves within 0.15 s.
            Assert.Equal(16f, w.rock.transform.localPosition.x);
            Assert.False(w.rock.activeSelf);
            Assert.Contains(w.rock.transform.localPosition.z, new[] { -7f, 0f, 7f });
            lanes.Add(w.rock.transform.localPosition.z);
            Engine.Run(0.15f);
            Assert.True(w.rock.activeSelf);
            Assert.True(w.rock.transform.localPosition.x < 16f);
        }
        // Over six wraps the rock should land on more than one lane.
        Assert.True(lanes.Count > 1);
    }

    [Fact]
    public void HitPausesTheRunForTwoSecondsAlsoAcrossTrackingLoss()
    {
        DinoScene.World w = StartDino();
        // Puts the box on the rock's lane at y = 1 so that a hit happens; the loop waits at most
        // 300 frames for it.
        w.dinoBox.center = new Vector3(-10, 1, w.rock.transform.localPosition.z);
        for (int frame = 0; frame < 300 && !w.anim.GetCurrentAnimatorStateInfo(0).IsName("hit"); frame++) Engine.Step();
        Assert.True(w.anim.GetCurrentAnimatorStateInfo(0).IsName("hit"));
        Assert.True(w.animRock.GetCurrentAnimatorStateInfo(0).IsName("boom"));
        Assert.All(w.uvs, u => Assert.False(u.enabled));
        float rockX = w.rock.transform.localPosition.x;
        // During the hit pause, a lane press must not move the box, and the rock stays where it
        // stopped.
        w.game.PressButtonLeft();
        Engine.Run(1.9f);
        Assert.Equal(rockX, w.rock.transform.localPosition.x);
        Assert.Equal(w.rock.transform.localPosition.z, w.dinoBox.center.z);
        Engine.Run(0.2f);
        Assert.True(w.anim.GetCurrentAnimatorStateInfo(0).IsName("run"));
        Assert.All(w.uvs, u => Assert.True(u.enabled));
        // After about two seconds the run resumes, the rock is back past x = 10, and exactly one
        // hit is counted.
        Assert.True(w.rock.transform.localPosition.x > 10f);
        Assert.Equal(1, w.hits);

        w.dinoBox.center = new Vector3(-10, 1, w.rock.transform.localPosition.z);
        for (int frame = 0; frame < 300 && w.hits < 2; frame++) Engine.Step();
        Engine.Run(1);
        // The second hit is followed by one second, then three seconds lost. The UVs stay off, and
        // after the target is found again the hit still shows at 1.9 s and the run returns by 2.1
        // s.
        w.game.OnTrackingLostAction();
        Engine.Run(3);
        Assert.All(w.uvs, u => Assert.False(u.enabled));
        w.game.OnTrackingFoundAction();
        Engine.Run(1.9f);
        Assert.True(w.anim.GetCurrentAnimatorStateInfo(0).IsName("hit"));
        Engine.Run(0.2f);
        Assert.True(w.anim.GetCurrentAnimatorStateInfo(0).IsName("run"));
        Assert.All(w.uvs, u => Assert.True(u.enabled));
    }
}
