// The example's typed commands, in place of the clicks and drags a player makes in Unity, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
    public const float FrameSeconds = 0.02f;

    public const string Help =
        "commands: show | click ADDRESS | set ADDRESS NUMBER | toggle ADDRESS on|off | type ADDRESS TEXT\n" +
        "          | wait SECONDS | menu ADDRESS ITEM | quit\n" +
        "an ADDRESS is a path of object names as show prints it, or any unique tail of one";

    /// <summary>
    /// Carries out one command line and returns what it prints. A command but show and wait acts in the next
    /// frame, where Unity handles input: after the fixed steps, before Update; a second frame follows.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        string[] target = rest.Split(' ', 2);
        string value = target.Length > 1 ? target[1].Trim() : string.Empty;
        Action input;
        try
        {
            switch (words[0])
            {
                case "": return string.Empty;
                case "show": return Show();
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return string.Empty;
                case "quit": input = Application.Quit; break;
                case "click": input = Click(Find(target[0])); break;
                case "set": { Slider slider = Get<Slider>(target[0]); float number = float.Parse(value, CultureInfo.InvariantCulture); input = () => slider.value = number; break; }
                case "toggle": { Toggle toggle = Get<Toggle>(target[0]); input = () => toggle.isOn = value == "on"; break; }
                case "type": { Text text = Get<Text>(target[0]); input = () => text.text = value; break; }
                case "menu": input = ContextMenu(Find(target[0]), value); break;
                default: return Help + "\n";
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException)
        {
            return e.Message + "\n";
        }
        SceneManager.Step(FrameSeconds, input);
        // One more frame, so that what the input made has started
        SceneManager.Step(FrameSeconds);
        return string.Empty;
    }

    static T Get<T>(string address) where T : Component
    {
        T found = Find(address).GetComponent<T>();
        if (found == null) { throw new ArgumentException("no " + typeof(T).Name + " at " + address); }
        return found;
    }

    /// <summary>
    /// Runs frames for that many seconds; game time stands still in them while the game is paused.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / FrameSeconds) && !Application.hasQuit; frame++)
        {
            SceneManager.Step(FrameSeconds);
        }
    }

    /// <summary>
    /// A button press when it is active and interactable; anything else is clicked as a world object.
    /// </summary>
    static Action Click(GameObject gameObject)
    {
        Button button = gameObject.GetComponent<Button>();
        if (button == null) { return () => SceneManager.Click(gameObject); }
        return () => { if (button.interactable) { button.onClick.Invoke(); } };
    }

    /// <summary>
    /// Calls the context menu item of the object's behaviours that has that name; as in Unity, it takes no
    /// argument.
    /// </summary>
    static Action ContextMenu(GameObject gameObject, string text)
    {
        foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo method in behaviour.GetType().GetMethods())
            {
                UnityEngine.ContextMenu item = method.GetCustomAttribute<UnityEngine.ContextMenu>();
                if (item == null || text != item.menuItem) { continue; }
                return () => method.Invoke(behaviour, null);
            }
        }
        throw new ArgumentException("no context menu item: " + text);
    }

    //============================================================================
    // Addresses
    //============================================================================
    /// <summary>
    /// The active object at that address, or at the only address that ends with it.
    /// </summary>
    public static GameObject Find(string address)
    {
        Transform[] found = Object.FindObjectsOfType<Transform>().Where(t => Address(t) == address).ToArray();
        if (found.Length == 0)
        {
            found = Object.FindObjectsOfType<Transform>().Where(t => Address(t).EndsWith("/" + address)).ToArray();
        }
        if (found.Length == 1) { return found[0].gameObject; }
        throw new ArgumentException((found.Length == 0 ? "nothing active at " : "more than one object at ") + address);
    }

    /// <summary>
    /// The names from the root down, joined by '/'; a name that siblings share gets its place among them, [0] on.
    /// </summary>
    public static string Address(Transform transform)
    {
        Transform[] siblings = transform.parent != null
            ? Enumerable.Range(0, transform.parent.childCount).Select(transform.parent.GetChild).ToArray()
            : Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
        Transform[] namesakes = siblings.Where(s => s.gameObject.name == transform.gameObject.name).ToArray();
        string name = transform.gameObject.name + (namesakes.Length > 1 ? "[" + Array.IndexOf(namesakes, transform) + "]" : "");
        return transform.parent == null ? name : Address(transform.parent) + "/" + name;
    }

    //============================================================================
    // Show
    //============================================================================
    /// <summary>
    /// Every active Text, Toggle, Slider and Button, each pawn with its position and health, the other copies
    /// (bullets, effects), the shields, the scale of what pulsates, and what each sound source plays.
    /// </summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        foreach (Text t in Object.FindObjectsOfType<Text>())
        {
            s.AppendLine("text    " + Address(t.transform) + ": \"" + t.text + "\"");
        }
        foreach (Toggle t in Object.FindObjectsOfType<Toggle>())
        {
            s.AppendLine("toggle  " + Address(t.transform) + ": " + (t.isOn ? "on" : "off"));
        }
        foreach (Slider t in Object.FindObjectsOfType<Slider>())
        {
            s.AppendLine("slider  " + Address(t.transform) + ": " + Number(t.value) + " (" + Number(t.minValue) + " to " + Number(t.maxValue) + ")" + PinsOf(t));
        }
        foreach (Button b in Object.FindObjectsOfType<Button>())
        {
            CanvasGroup group = b.GetComponent<CanvasGroup>();
            s.AppendLine("button  " + Address(b.transform) + (b.interactable ? "" : " (not interactable)") + (group == null ? "" : " alpha " + Number(group.alpha)));
        }
        foreach (Pawn p in Object.FindObjectsOfType<Pawn>())
        {
            DefensivePawn turret = p as DefensivePawn;
            s.AppendLine("pawn    " + Address(p.transform) + " at " + (Vector2)p.transform.position + " health " + Number(p.GetHealth()) + " of " + Number(p.maxHealth) +
                (turret != null ? "; rings " + turret.defenseRings.Count(r => r.activeSelf) + ", weapon " + string.Join(" ", turret.weapons.Where(w => w.activeSelf).Select(w => w.name)) : "") +
                (p is Sol sol ? "; overlay scale " + Number(sol.healthOverlay.localScale.x) : ""));
        }
        foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.name.EndsWith("(Clone)") && t.GetComponent<Pawn>() == null))
        {
            s.AppendLine("object  " + Address(t) + " at " + (Vector2)t.position);
        }
        foreach (Shield shield in Object.FindObjectsOfType<Shield>())
        {
            s.AppendLine("shield  " + Address(shield.transform) + ": " + (shield.IsEnabled() ? "on" : "off, greyed") + (shield.flashTransform.localScale.y > 0 ? ", flashing" : ""));
        }
        foreach (Pulsate p in Object.FindObjectsOfType<Pulsate>())
        {
            s.AppendLine("pulsate " + Address(p.transform) + ": scale " + (Vector2)p.transform.localScale);
        }
        foreach (AudioSource a in Object.FindObjectsOfType<AudioSource>())
        {
            s.AppendLine("audio   " + Address(a.transform) + ": " + (a.isPlaying ? "playing " : "stopped ") + (a.clip == null ? "nothing" : a.clip.name) +
                " at volume " + Number(a.volume) + "; played " + string.Join(", ", a.played.Skip(a.played.Count - 5)));
        }
        return s.ToString();
    }

    /// <summary>
    /// Where the pins stand along an upright bar, from 0 at its foot to 1 at its top.
    /// </summary>
    static string PinsOf(Slider slider)
    {
        RectTransform bar = (RectTransform)slider.transform;
        if (bar.childCount == 0) { return ""; }
        return "; pins at " + string.Join(" ", Enumerable.Range(0, bar.childCount).Select(i => Number(bar.GetChild(i).localPosition.y / bar.rect.height + 0.5f)));
    }

    static string Number(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
