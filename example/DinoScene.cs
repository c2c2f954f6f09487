/*
 * Builds a triceratops runner scene: a trigger box on the root, a dino and a rock with animators,
 * two scrolling-texture objects and four buttons, all handed to the game controller's fields.
 * Random numbers are seeded so runs repeat. A per-frame callback stands in for the animation
 * clips' events, counting hits and playing step and hit sounds. Run finds the target, starts the
 * game, then applies one move per second and prints the scene's state every half second. Four idle
 * moves follow the given ones.
 */
using System;
using System.Linq;
using UnityEngine;
using static Program;

/// <summary>
/// The triceratops runner: a seeded game, one move a second from the command line
/// (L, R, - for none, lost, found, stop, start), printing the lane, lean, rock, hits, buttons and
/// the scrolling textures each half second. `dino [L L R ...]`.
/// </summary>
public static class DinoScene
{
    public class World
    {
        public TriceratopsController game;
        public Animator anim, animRock;
        public GameObject dino, rock, btnStart, btnLeft, btnRight, btnStop;
        public BoxCollider dinoBox;
        public AnimatedUVs[] uvs;
        public AudioSource sounds, theme;
        public int hits;
    }

    public static World Build(int seed = 1)
    {
        // Seeding makes every Random call repeat the same sequence, so runs with the same moves
        // print the same lines.
        UnityEngine.Random.InitState(seed);
        AnimalsScene.BuildCommon();
        World w = new World();
        w.theme = new GameObject("DinosaursTheme").AddComponent<AudioSource>();
        w.theme.clip = AudioClip.Create("DinosaursTheme", 300);
        // The theme is handed to the component getter made in BuildCommon, which must run first.
        Singleton<ComponentGetter>.Instance.dinosaursMainThemeSource = w.theme;

        GameObject root = new GameObject("Triceratops");
        w.sounds = root.AddComponent<AudioSource>();
        w.dinoBox = root.AddComponent<BoxCollider>();
        w.dinoBox.isTrigger = true;
        // The box spans x -12 to -8, y 0 to 2 and z -2 to 2. Print reports its center z.
        w.dinoBox.center = new Vector3(-10, 1, 0);
        w.dinoBox.size = new Vector3(4, 2, 4);
        w.dino = Child(root, "Dino");
        w.dino.transform.localEulerAngles = new Vector3(0, 90, 0);
        w.anim = w.dino.AddComponent<Animator>();
        w.rock = Child(root, "Rock");
        w.animRock = w.rock.AddComponent<Animator>();
        BoxCollider push = Child(w.rock, "Push").AddComponent<BoxCollider>();
        push.isTrigger = true;
        push.center = new Vector3(0, 1, 0);
        push.size = new Vector3(2, 2, 2);
        w.uvs = new[] { "Ground", "Background" }.Select(n =>
        {
            GameObject go = Child(root, n);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = n };
            AnimatedUVs uv = go.AddComponent<AnimatedUVs>();
            // Scrolling starts off. Print shows whether the first scrolling object has been
            // enabled and its texture offset.
            uv.enabled = false;
            return uv;
        }).ToArray();
        w.btnStart = new GameObject("BtnStart");
        w.btnLeft = new GameObject("BtnLeft");
        w.btnRight = new GameObject("BtnRight");
        w.btnStop = new GameObject("BtnStop");
        // Only Start is active at first.
        foreach (GameObject b in new[] { w.btnLeft, w.btnRight, w.btnStop }) b.SetActive(false);

        TriceratopsController g = w.game = root.AddComponent<TriceratopsController>();
        g.speed = 16;
        g.speedSide = 12;
        g.speedRotate = 60;
        g.animatedObj = w.uvs.Select(u => u.gameObject).ToArray();
        g.anim = w.anim;
        g.animRock = w.animRock;
        g.objJump = w.rock;
        g.obj = w.dino;
        g.btnStart = w.btnStart;
        g.btnColor = new GameObject[0];
        g.btnStop = w.btnStop;
        g.colObj = w.dinoBox;
        g.btnLeft = w.btnLeft;
        g.btnRight = w.btnRight;
        g.stepClip = AudioClip.Create("step", 0.2f);
        g.hitClip = AudioClip.Create("hit", 0.5f);
        Engine.EveryFrame(AnimationEvents(w));
        Engine.Step();
        return w;
    }

    /// <summary>What the clips' events do: a step every half second of running, the hit sound as the hit clip starts.</summary>
    static Func<bool> AnimationEvents(World w)
    {
        bool wasHit = false;
        float ran = 0;
        return () =>
        {
            // Once the game object is gone, the callback returns false and stops.
            if (!w.game) return false;
            bool hit = w.anim.GetCurrentAnimatorStateInfo(0).IsName("hit");
            // A hit counts only on the frame the animator enters the hit state, not on every frame
            // spent in it.
            if (hit && !wasHit) { w.hits++; w.game.PlayHitSound(); }
            wasHit = hit;
            // Running time accumulates only while the animator is enabled and in the run state.
            // Each half second plays a step and carries the rest: 0.48 plus a 0.04 frame makes
            // 0.52, one step, 0.02 kept.
            if (w.anim.enabled && w.anim.GetCurrentAnimatorStateInfo(0).IsName("run") && (ran += Time.deltaTime) >= 0.5f)
            {
                ran -= 0.5f;
                w.game.PlayStepSound();
            }
            return true;
        };
    }

    public static void Run(string[] args)
    {
        World w = Build(1);
        w.game.OnTrackingFoundAction();
        w.game.StartGame();
        Console.WriteLine("seed 1; a move each second from t=0, a line each half second");
        Print(w, "found, StartGame");
        // The four trailing "-" moves let the last real move play out for four more seconds.
        foreach (string move in args.Concat(Enumerable.Repeat("-", 4)))
        {
            switch (move.ToLowerInvariant())
            {
                case "l": w.game.PressButtonLeft(); break;
                case "r": w.game.PressButtonRight(); break;
                case "lost": w.game.OnTrackingLostAction(); break;
                case "found": w.game.OnTrackingFoundAction(); break;
                case "stop": w.game.StopGame(); break;
                case "start": w.game.StartGame(); break;
                case "-": break;
                default: Console.WriteLine("unknown move " + move + " (L, R, -, lost, found, stop, start)"); break;
            }
            // Each move is followed by two half-second runs with a print after each, so every move
            // takes one second.
            Engine.Run(0.5f);
            Print(w, move);
            Engine.Run(0.5f);
            Print(w, "");
        }
    }

    /// <summary>
    /// Lanes split at plus and minus 3.5 on z: 4.0 is left, -4.0 is right, 2.0 is middle.
    /// </summary>
    static string Lane(float z) { return z > 3.5f ? "left" : z < -3.5f ? "right" : "middle"; }

    static void Print(World w, string move)
    {
        Vector3 d = w.dino.transform.localPosition, r = w.rock.transform.localPosition;
        // The first matching state name is reported, or null, which prints as an empty column,
        // when the animator is in none of them.
        string state = new[] { "Idle", "idle", "run", "hit" }.FirstOrDefault(s => w.anim.GetCurrentAnimatorStateInfo(0).IsName(s));
        // Active buttons are listed without their first three characters, so BtnLeft prints as
        // Left.
        string buttons = string.Join(" ", new[] { w.btnStart, w.btnLeft, w.btnRight, w.btnStop }.Where(b => b.activeSelf).Select(b => b.name.Substring(3)));
        // Steps are the one-shots named step that the sounds source has played. The offset is the
        // x texture offset of the first scrolling object's material.
        Console.WriteLine(string.Format("t={0,5:F2} {1,-16} dino z {2,5:F2} ({3,-6}) lean {4,6:F2} box z {5,2:F0} {6,-4} | rock {7} x {8,6:F2} z {9,2:F0} | hits {10} steps {11} | buttons {12,-19} | uvs {13} offset {14:F2} | theme {15}",
            Time.time, move, d.z, Lane(d.z), w.dino.transform.localEulerAngles.y, w.dinoBox.center.z, state,
            w.rock.activeSelf ? "shown" : "hidden", r.x, r.z, w.hits, w.sounds.playedOneShots.Count(c => c.name == "step"),
            buttons, w.uvs[0].enabled ? "on " : "off", w.uvs[0].GetComponent<Renderer>().sharedMaterial.mainTextureOffset.x,
            w.theme.isPlaying ? "playing" : "paused"));
    }
}
