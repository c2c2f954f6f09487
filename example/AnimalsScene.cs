/*
 * Builds four animal cards, each a root object carrying a controller component of its own type, a
 * disabled Animator on a model child, a theme AudioSource, button children and either a trail
 * child or a particle system, with the controller's inspector fields filled in by reflection. Run
 * drives every card through the same script: tracking found, one action, the animation events the
 * clip would fire, tracking lost and found again. It prints a status line after each step. Build
 * must come first, since Run reads the cards it returns and the shared objects BuildCommon makes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Program;

/// <summary>
/// The animal cards: each card is found, runs one action (its animation events switch the trail or
/// dust and bring the buttons back), is lost and found again. `animals [action per card...]`.
/// </summary>
public static class AnimalsScene
{
    /// <summary>
    /// Holds everything Run and Print need about one built card. Exactly one of trail and dust is
    /// set, chosen by Make's dust flag, and the code branches on trail being non-null.
    /// </summary>
    public class Card
    {
        public string name;
        public BaseSceneController controller;
        public Animator anim;
        public GameObject[] buttons;
        public string[] actions;
        public GameObject trail;
        public ParticleSystem dust;
        public AudioSource theme;

        /// <summary>
        /// Action names map to controller methods by prefix, so "Fly" invokes Action_Fly. Run
        /// checks the name against actions before calling this.
        /// </summary>
        public void Act(string action) { Call("Action_" + action); }

        /// <summary>An animation event: the clip calls a method on the card by name.</summary>
        public void Call(string method) { controller.GetType().GetMethod(method).Invoke(controller, null); }

        /// <summary>
        /// Returns the first of "Idle" and the t_ names, in that order, that layer 0 of the
        /// animator is currently in, or "?" when none matches. For the Bee that checks Idle,
        /// t_Trick, t_Fly, t_SitOnFlower.
        /// </summary>
        public string State()
        {
            foreach (string s in new[] { "Idle" }.Concat(actions.Select(a => "t_" + a)))
                if (anim.GetCurrentAnimatorStateInfo(0).IsName(s)) return s;
            return "?";
        }
    }

    /// <summary>The scene's sound controller with its speech button, the settings and the component getter.</summary>
    public static void BuildCommon()
    {
        GameObject sound = new GameObject("SoundController");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<CustomPlayerSettings>();
        sound.AddComponent<SoundController>().speechButton = new GameObject("SpeechButton");
        new GameObject("ComponentGetter").AddComponent<ComponentGetter>();
    }

    public static Card[] Build()
    {
        BuildCommon();
        Card[] cards = {
            Make<VS_VC_Bee_ARController>("Bee", new[] { "trickButton", "flyButton", "sitOnFlowerButton" }, new[] { "Trick", "Fly", "SitOnFlower" }, false),
            Make<VS_VC_Butterfly_ARController>("Butterfly", new[] { "coconButton", "flyButton", "magicDustButton" }, new[] { "Cocon", "Fly", "MagicDust" }, true),
            Make<VS_VC_Cat_ARController>("Cat", new[] { "clewButton", "tailButton", "washingButton" }, new[] { "Clew", "Tail", "Washing" }, true),
            Make<VS_VC_Ladybug_ARController>("Ladybug", new[] { "dropButton", "flyButton", "jumpButton" }, new[] { "Drop", "Jump", "Fly" }, false),
        };
        // One frame runs only after the common objects and all four cards exist.
        Engine.Step();
        return cards;
    }

    /// <summary>A card as the editor would lay it out; the inspector's fields are wired by name.</summary>
    static Card Make<T>(string name, string[] buttonFields, string[] actions, bool dust) where T : BaseSceneController
    {
        GameObject root = new GameObject(name);
        Card card = new Card { name = name, actions = actions, controller = root.AddComponent<T>() };
        card.anim = Child(root, name + "Model").AddComponent<Animator>();
        // The animator starts disabled, so any enabling seen in the printout is done by the
        // controller.
        card.anim.enabled = false;
        card.theme = root.AddComponent<AudioSource>();
        card.theme.clip = AudioClip.Create(name + "Theme", 120);
        Wire(card.controller, "anim", card.anim);
        Wire(card.controller, "mainThemeSource", card.theme);
        // Select keeps buttonFields' order, so buttons[i] is the object wired to field
        // buttonFields[i] in the loop below.
        card.buttons = buttonFields.Select(f => Child(root, f)).ToArray();
        for (int i = 0; i < buttonFields.Length; i++) Wire(card.controller, buttonFields[i], card.buttons[i]);
        if (dust)
        {
            card.dust = Child(root, "MagicDust").AddComponent<ParticleSystem>();
            Wire(card.controller, "magigDustPS", card.dust);
        }
        else
        {
            card.trail = Child(root, "Trail");
            // The trail starts hidden, and Print reports it as off until the EnableTrail event is
            // called.
            card.trail.SetActive(false);
            Wire(card.controller, "trailObject", card.trail);
        }
        return card;
    }

    static void Wire(object target, string field, object value)
    {
        // Only public instance fields are looked up. A name the controller type lacks makes
        // GetField return null and the SetValue call throw.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public).SetValue(target, value);
    }

    public static void Run(string[] args)
    {
        Card[] cards = Build();
        for (int i = 0; i < cards.Length; i++)
        {
            Card card = cards[i];
            // Argument i chooses card i's action. Without it, the card gets its action at index i
            // modulo its action count: Cat (i = 2) gets Washing, and Ladybug (i = 3) gets
            // actions[0], Drop.
            string action = i < args.Length ? args[i] : card.actions[i % card.actions.Length];
            // An unknown name skips only this card; the others still run.
            if (!card.actions.Contains(action))
            {
                Console.WriteLine(card.name + ": no action " + action + " (" + string.Join(", ", card.actions) + ")");
                continue;
            }
            Console.WriteLine("== " + card.name);
            card.controller.OnTrackingFoundAction();
            Print(card, "found");
            Engine.Run(1);
            Print(card, "1 s later");
            card.Act(action);
            Print(card, "Action_" + action + ", trigger t_" + action + " set");
            // One frame lets the animator act on the trigger before the next printout.
            Engine.Step();
            Print(card, "next frame");
            // The clip's events are called by hand here. On or play comes first, then off or stop
            // plus ShowButtons a second later, branching on which effect the card has.
            card.Call(card.trail ? "EnableTrail" : "PlayDustPS");
            Engine.Run(1);
            Print(card, "event " + (card.trail ? "EnableTrail" : "PlayDustPS") + ", 1 s later");
            card.Call(card.trail ? "DisableTrail" : "StopDustPS");
            card.Call("ShowButtons");
            Print(card, "events " + (card.trail ? "DisableTrail" : "StopDustPS") + ", ShowButtons");
            // Tracking is lost and found again, one second apart, to show what the controller
            // restores by itself.
            card.controller.OnTrackingLostAction();
            Engine.Run(1);
            Print(card, "lost, 1 s later");
            card.controller.OnTrackingFoundAction();
            Engine.Run(1);
            Print(card, "found again, 1 s later");
        }
    }

    static void Print(Card c, string what)
    {
        // Cards with a trail report whether it is active; the others report whether their particle
        // system plays.
        string fx = c.trail ? "trail " + (c.trail.activeSelf ? "on" : "off") : "dust " + (c.dust.isPlaying ? "playing" : "stopped");
        Console.WriteLine(string.Format("t={0,5:F2} {1,-40} animator {2,-8} state {3,-14} buttons {4} theme {5:F2}s {6}  {7}",
            Time.time, what, c.anim.enabled ? "enabled" : "disabled", c.State(),
            string.Join(" ", c.buttons.Select(b => b.activeSelf ? "on" : "off")),
            c.theme.time, c.theme.isPlaying ? "playing" : "paused", fx));
    }
}
