// The start: plays the engine host's part for the scripts in src/. It builds the two scenes that
// the scripts imply, calls their input handlers as the scene's input asset would, and runs the
// stand-in's frames from commands read on standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Ralbetra;

public static class Program
{
    /// <summary>
    /// The command words sent on as input actions; only a command named here, with a pad and a
    /// number, reaches the handlers routed under that name.
    /// </summary>
    static readonly string[] actions = { "start", "play", "quit", "retry", "move", "confirm", "attack", "defend", "special", "join" };
    // The scene's input: an action's name and the handlers it calls.
    static Dictionary<string, List<Action<InputAction.CallbackContext>>> routes;

    static void Main()
    {
        // Invariant culture makes float.TryParse read a decimal point, so "wait 0.5" means half a
        // second whatever the machine's locale, and Format prints floats the same way everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        AddScenes();
        // LoadScene only records the name; the first Frame builds StartScene at its end, wakes the
        // new roots and runs Start on them, so the scene is live before any command is read.
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
        string line;
        // Reading stops at end of input, or once a handler calls Application.Quit, which clears
        // running.
        while (Engine.running && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped, so a command file
            // can hold notes.
            if (words.Length > 0 && !words[0].StartsWith("#"))
                Command(words);
        }
    }

    public static void AddScenes()
    {
        Engine.AddScene("StartScene", BuildStartScene);
        // The fight scene is registered under the name PlayerMovement; loading a name not
        // registered here makes the scenes lookup in Load throw KeyNotFoundException.
        Engine.AddScene("PlayerMovement", BuildFight);
    }

    static void Command(string[] words)
    {
        // Both lookups run before the switch because several guards need them; with one word both
        // are null, and the button is the first active object of that name that has a Button.
        Gamepad pad = words.Length > 1 ? Gamepad.all.FirstOrDefault(p => p.name == words[1]) : null;
        Button button = words.Length > 1 ? Active().Where(go => go.name == words[1]).Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null) : null;
        float value = 0;
        // Cases match on the verb and the word count; when a guard fails, as with "unplug P9" and
        // no pad named P9, control falls to the default message.
        switch (words[0], words.Length)
        {
            case ("pad", 2):
                // Adding the pad raises onDeviceChange with Added before the next command is read.
                InputSystem.AddDevice<Gamepad>(words[1]);
                break;
            case ("unplug", 2) when pad != null:
                InputSystem.RemoveDevice(pad);
                break;
            case ("wait", 2) when float.TryParse(words[1], out value):
                // Seconds become frames at 60 a second, rounded: "wait 0.5" runs 30 frames, "wait
                // 0.01" rounds 0.6 up to 1, a negative time runs none, and a quit stops the loop
                // early.
                for (int frame = 0; frame < Math.Round(value * 60) && Engine.running; frame++)
                    Engine.Frame();
                break;
            case ("click", 2) when button != null:
                // Invokes the listeners at once, bypassing the hold-to-confirm timer that a pad
                // press goes through.
                button.onClick.Invoke();
                break;
            case ("show", 1):
                Console.WriteLine($"scene: {Engine.scene}, state: {Game.s.state}");
                Console.WriteLine("active: " + string.Join(", ", Active().Select(go => go.name)));
                break;
            // Prints every active object of that name with its components' public values; a name
            // with no active object goes to the default message.
            case ("show", 2) when Active().Any(go => go.name == words[1]):
                foreach (var go in Active().Where(go => go.name == words[1]))
                {
                    Console.WriteLine(go.name);
                    foreach (var component in go.GetComponents<Component>())
                        Console.WriteLine($"  {component.GetType().Name}: {Values(component)}");
                }
                break;
            // For "attack P1 1" with pad P1 plugged, each handler routed to attack gets Started,
            // then Performed, with value 1; "attack P1 0" sends Canceled only. Any non-zero value,
            // negative too, counts as a press, and an action with no route in the current scene,
            // such as play during the fight, reaches nobody.
            case (_, 3) when actions.Contains(words[0]) && pad != null && float.TryParse(words[2], out value):
                // A press or push sends started and performed; 0 lets go and sends canceled.
                var phases = value != 0 ? new[] { InputActionPhase.Started, InputActionPhase.Performed } : new[] { InputActionPhase.Canceled };
                foreach (var phase in phases)
                    foreach (var handler in routes.GetValueOrDefault(words[0])?.ToArray() ?? new Action<InputAction.CallbackContext>[0])
                        handler(new InputAction.CallbackContext(pad, phase, value));
                break;
            default:
                Console.WriteLine("unknown command, pad or name: " + string.Join(" ", words));
                break;
        }
    }

    /// <summary>
    /// Objects shown in the hierarchy, in creation order, so name lookups find the earliest
    /// matching object first.
    /// </summary>
    static IEnumerable<GameObject> Active() => Engine.objects.Where(go => go.activeInHierarchy);

    /// <summary>The component's public values, from its own type up to the engine's base classes.</summary>
    static string Values(Component component)
    {
        var values = new List<string>();
        // Walks from the concrete type toward its bases, stopping before Component or
        // MonoBehaviour so members such as gameObject and transform are left out; DeclaredOnly
        // keeps each level from repeating inherited members.
        for (Type type = component.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
            foreach (var field in type.GetFields(flags))
                values.Add(field.Name + "=" + Format(field.GetValue(component)));
            foreach (var property in type.GetProperties(flags))
                values.Add(property.Name + "=" + Format(property.GetValue(component)));
        }
        return string.Join(", ", values);
    }

    /// <summary>
    /// Floats print with up to three decimals (0.33333 gives 0.333, 2 gives 2); events and actions
    /// print only (set); the Animator's bool map prints as key=value pairs; arrays are formatted
    /// item by item.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        float f => f.ToString("0.###"),
        string s => s,
        UnityEvent or InputAction => "(set)",
        IDictionary<string, bool> d => "{" + string.Join(", ", d.Select(pair => pair.Key + "=" + pair.Value)) + "}",
        Array a => "[" + string.Join(", ", a.Cast<object>().Select(Format)) + "]",
        _ => value.ToString()
    };

    /// <summary>
    /// A root with a RectTransform, so Make gives its children RectTransforms too.
    /// </summary>
    static Transform Canvas(string name) => new GameObject(name, typeof(RectTransform)).transform;

    static GameObject Make(string name, Transform parent = null)
    {
        // The kind of transform follows the parent only: children of a RectTransform get one,
        // while everything else, roots included, gets a plain Transform.
        var go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Replaces any handlers already routed to the action, so the last Route call for a name wins.
    /// </summary>
    static void Route(string action, params Action<InputAction.CallbackContext>[] handlers) => routes[action] = handlers.ToList();

    /// <summary>A button that clicks once its own action is held for a second, with the fill on it.</summary>
    static void HoldButton(string name, string action, Transform parent, UnityAction onClick)
    {
        var go = Make(name, parent);
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        var hold = go.AddComponent<ControllerButtonClick>();
        hold.buttonToClick = button;
        hold.imageFill = go.AddComponent<Image>();
        hold.imageFill.fillAmount = 0;
        hold.timeToConfirm = 1;
        hold.action = new InputAction();
        // Presses reach the hold component through its action's Trigger, which forwards Performed
        // and Canceled only once the action has been enabled.
        Route(action, hold.action.Trigger);
    }

    static void BuildStartScene()
    {
        // Each build starts a fresh table, so presses no longer reach handlers belonging to the
        // scene just unloaded.
        routes = new Dictionary<string, List<Action<InputAction.CallbackContext>>>();
        Make("Game").AddComponent<Game>();
        Make("GameManager").AddComponent<GameManager>();
        var switcher = Make("SceneSwitcher").AddComponent<SceneSwitcher>();
        Route("start", switcher.PressButtonToPlay);
        var menu = Canvas("Canvas");
        HoldButton("Play", "play", menu, switcher.PlayGame);
        HoldButton("Quit", "quit", menu, switcher.QuitGame);
        var score = Make("Score", menu);
        var visuals = score.AddComponent<PlayerVisuals>();
        visuals.text = score.AddComponent<TextMeshProUGUI>();
        visuals.text.text = "score: 0";
        // Lets "click Score" call ButtonClick directly.
        score.AddComponent<Button>().onClick.AddListener(visuals.ButtonClick);
        Make("Player").AddComponent<Player>().visuals = visuals;
    }

    static void BuildFight()
    {
        routes = new Dictionary<string, List<Action<InputAction.CallbackContext>>>();
        Make("Game").AddComponent<Game>();
        var switcher = Make("SceneSwitcher").AddComponent<SceneSwitcher>();
        var ui = Canvas("Canvas");
        var menu = Make("DeviceSelectionMenu", ui).AddComponent<DeviceSelectionMenu>();
        menu.deviceGroup = (RectTransform)Make("DeviceGroup", menu.transform).transform;
        // The prefab is held under a hidden object, so it never runs itself.
        var prefabs = Canvas("Prefabs");
        prefabs.gameObject.SetActive(false);
        // The panel serves as a template: copies made from it with Instantiate get references that
        // point into the copy, and are woken if their new parent is shown.
        menu.devicePanelPrefab = DevicePanel(prefabs);
        var player1 = Fighter("Player1", -1, ui);
        var player2 = Fighter("Player2", 1, ui);
        // Each mask holds the other fighter's layer: Player1 on 8 gets 1 << 9 = 512, Player2 on 9
        // gets 1 << 8 = 256, so an overlap test with the mask finds only the opponent's collider.
        player1.playerCombat.enemyLayers = 1 << player2.gameObject.layer;
        player2.playerCombat.enemyLayers = 1 << player1.gameObject.layer;
        var start = Make("GameStart", ui);
        start.AddComponent<GameStart>();
        start.AddComponent<TextMeshProUGUI>().text = "Fight!";
        var retry = Make("RetryPanel", ui);
        retry.AddComponent<RetryPanel>();
        HoldButton("Retry", "retry", retry.transform, switcher.PlayGame);
        HoldButton("Quit", "quit", retry.transform, switcher.QuitGame);
        // One move press goes to the menu first, then Player1, then Player2, in that order.
        Route("move", menu.RegisterMovement, player1.ChangeMovement, player2.ChangeMovement);
        Route("confirm", menu.RegisterConfirm);
        Route("attack", player1.attack, player2.attack);
        Route("defend", player1.Defend, player2.Defend);
        Route("special", player1.specialattack, player2.specialattack);
        Route("join", player1.AttachController, player2.AttachController);
    }

    static GameObject DevicePanel(Transform parent)
    {
        var panel = Make("DevicePanel", parent);
        var selection = panel.AddComponent<DeviceSelection>();
        Make("Label", panel.transform).AddComponent<TextMeshProUGUI>().text = "Gamepad";
        selection.controllerIcon = (RectTransform)Make("ControllerIcon", panel.transform).transform;
        selection.arrows = new[] { Make("LeftArrow", panel.transform).AddComponent<Image>(), Make("RightArrow", panel.transform).AddComponent<Image>() };
        var confirm = Make("Confirm", panel.transform);
        selection.confirmButton = confirm.AddComponent<CanvasGroup>();
        selection.confirmButton.alpha = 0;
        selection.confirmBar = Make("ConfirmBar", confirm.transform).AddComponent<Image>();
        return panel;
    }

    /// <summary>Player1 (-1) stands left facing right, Player2 (1) right facing left; each on a layer of its own.</summary>
    static PlayerMovement Fighter(string name, int playerNumber, Transform ui)
    {
        var go = Make(name);
        // Player1 (-1) goes on layer 8 at x = -2, Player2 (1) on layer 9 at x = 2.
        go.layer = playerNumber < 0 ? 8 : 9;
        go.transform.position = new Vector3(2 * playerNumber, 0);
        var health = go.AddComponent<Enemy>();
        health.maxHealth = 100;
        health.slider = Make(name + "Health", ui).AddComponent<Slider>();
        health.fill = Make(name + "Fill", health.slider.transform).AddComponent<Image>();
        health.fill.color = new Color(0, 1, 0);
        health.lowHealthColor = new Color(1, 0, 0);
        health.damageColor = new Color(1, 0, 0);
        var movement = go.AddComponent<PlayerMovement>();
        movement.playerNumber = playerNumber;
        movement.speed = 3;
        var combat = go.AddComponent<PlayerCombat>();
        combat.attackDamage = 30;
        combat.attackPoint = Make(name + "AttackPoint", go.transform).transform;
        // The attack point sits one unit toward the opponent: Player1's at local x = 1 (world -1),
        // Player2's at local x = -1 (world 1).
        combat.attackPoint.localPosition = new Vector3(-playerNumber, 0);
        combat.hitClip = new AudioClip { name = "hit" };
        combat.deflectClip = new AudioClip { name = "deflect" };
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<Collider2D>();
        // Movement and combat share one Animator and one AudioSource, so both write to the same
        // bool map that show prints.
        movement.animator = combat.animator = go.AddComponent<Animator>();
        movement.spriteRenderer = go.AddComponent<SpriteRenderer>();
        movement.audioSource = combat.audioSource = go.AddComponent<AudioSource>();
        movement.playerCombat = combat;
        return movement;
    }
}
