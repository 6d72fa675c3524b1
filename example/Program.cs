// The start: a console host that plays the engine's part. It boots the boot scene, reads the player's typed
// commands (see README), runs frames until the engine is idle and prints the scene as it stands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RGSK;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Blank lines are skipped without running a frame. Every other line is echoed, executed and
    /// followed by a print of the scene, even when the command threw; in that case its message is
    /// printed and the loop goes on.
    /// </summary>
    public static void Main()
    {
        Boot();
        Print();
        string line;
        // Engine.quit is tested before reading, so once a script quits, the next typed line is
        // never read; a null line means the input has ended.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            Print();
        }
    }

    public static void Boot()
    {
        // Register must run first, because Engine.Load calls the builder stored under the scene's
        // name and would find no Boot entry otherwise.
        Scenes.Register();
        Engine.Load("Boot");
        // Settling lets the boot behaviours start, and because Idle also waits for a pending load,
        // a scene that the boot scripts request is loaded before the first print.
        Settle();
    }

    public static void Execute(string line)
    {
        // The first word picks the command and the rest stays one argument, so "wait 1.5" gives
        // "wait" and "1.5".
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1].Trim() : null;
        switch (words[0])
        {
            case "Escape":
                Engine.Press(KeyCode.Escape);
                break;
            case "wait":
                // Seconds become frames of 1/64 s each, so "wait 1.5" runs 96 frames. Game time
                // per frame is scaled by Time.timeScale, so at a scale of 0 these frames pass no
                // game time. With no argument, float.Parse throws and Main prints the error.
                for (int frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / Engine.frameSeconds); frames > 0; frames--)
                {
                    Engine.Frame();
                }
                break;
            case "set":
                Set(argument);
                break;
            case "touch":
                // The engine's physics: the player's bus enters the trigger.
                var trigger = GameObject.FindGameObjectWithTag(argument) ?? throw new ArgumentException("nothing active is tagged " + argument);
                // GetComponent<Collider> also matches a BoxCollider, which is what the tagged
                // triggers in the scenes carry.
                Find("Player").SendMessage("OnTriggerEnter", trigger.GetComponent<Collider>());
                break;
            case "gizmos":
                // The editor's drawing pass.
                foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
                {
                    o.SendMessage("OnDrawGizmos");
                }
                break;
            default:
                // Any other first word is taken as the name of a button's method.
                Click(words[0], argument);
                break;
        }
        // Even a command that changes nothing runs at least one frame here. That is how a pressed
        // key reaches exactly one Update before Frame clears it.
        Settle();
    }

    // Runs frames until the engine is idle.
    public static void Settle()
    {
        // The do-while runs one frame even when the engine is already idle. A load takes two
        // frames: one to reach progress 0.9 and one to build the scene.
        do
        {
            Engine.Frame();
        }
        while (!Engine.Idle);
    }

    // A button press: the public method of that name on an active behaviour of the scene.
    static void Click(string method, string argument)
    {
        // Behaviours are searched in object order, then component order, and the first with a
        // matching method wins. DeclaredOnly keeps inherited methods such as Invoke or
        // StartCoroutine from counting as buttons.
        foreach (var behaviour in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            var handler = behaviour.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (handler != null)
            {
                // Every parameter receives the same argument, converted to its type, so
                // "SomeMethod 2" passes 2 to an int parameter. Without an argument, a value-type
                // parameter makes Convert.ChangeType throw.
                var arguments = handler.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                // DoNotWrapExceptions lets the handler's own exception reach Main with its own
                // message, not wrapped in a TargetInvocationException.
                handler.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, CultureInfo.InvariantCulture);
                return;
            }
        }
        throw new ArgumentException("no active button " + method);
    }

    // `set object.member value`: a public field or property of a component of the named object.
    static void Set(string argument)
    {
        // The argument needs a dot and a value, as in "Player.numberOfPassengersPicked 3"; without
        // either, the indexing below throws and Main prints the error.
        var words = argument.Split(' ', 2);
        var path = words[0].Split('.', 2);
        foreach (var component in Find(path[0]).GetComponents<Component>())
        {
            // GetMember matches public members by exact name. A component whose first match is
            // neither a field nor a property, or that has no match, is passed over for the next
            // one, in the order the components were added, Transform first.
            switch (component.GetType().GetMember(path[1]).FirstOrDefault())
            {
                case FieldInfo field:
                    field.SetValue(component, Convert.ChangeType(words[1], field.FieldType, CultureInfo.InvariantCulture));
                    return;
                case PropertyInfo property:
                    property.SetValue(component, Convert.ChangeType(words[1], property.PropertyType, CultureInfo.InvariantCulture));
                    return;
            }
        }
        throw new ArgumentException($"{path[0]} has no {path[1]}");
    }

    /// <summary>
    /// Unlike touch and Click, this also finds inactive objects; the first match in creation order
    /// wins.
    /// </summary>
    public static GameObject Find(string name) =>
        Engine.Objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object named " + name);

    static void Print()
    {
        Console.WriteLine(FormattableString.Invariant(
            $"== {Engine.sceneName} == quality {QualitySettings.GetQualityLevel()}, listener volume {AudioListener.volume}, time scale {Time.timeScale}, controller {RCC_Settings.Instance.mobileController}"));
        // Only active root objects are listed; Show nests their active children.
        Console.WriteLine(string.Join(", ", Engine.Objects.Where(o => o.activeInHierarchy && o.transform.parent == null).Select(Show)));
        if (UnityEngine.Object.FindObjectOfType<StoreManager>() is StoreManager store)
        {
            // A material with no main texture prints its name alone, as every bus material does
            // until a script sets one.
            Console.WriteLine("materials: " + string.Join(", ", store.busList.SelectMany(b => new[] { b.busBody, b.busGlass }).Select(m => $"{m.name} {m.mainTexture?.name}")));
        }
    }

    static string Show(GameObject o)
    {
        // For the boot scene this gives "Managers [buttonClickSource, menuMusicSource]", since
        // audio sources at full volume and the managers add no text.
        var children = o.transform.Cast<Transform>().Select(t => t.gameObject).Where(c => c.activeSelf).Select(Show).ToList();
        return o.name + string.Concat(o.GetComponents<Component>().Select(State)) + (children.Count > 0 ? " [" + string.Join(", ", children) + "]" : "");
    }

    /// <summary>
    /// Arms are tried in order and the first match wins, so an Image with a sprite shows " =name"
    /// and one without shows its fill, 0.456 as " 0.46". Values at their defaults print nothing.
    /// The GameManager arm reads a static flag, not the instance.
    /// </summary>
    static string State(Component component) => component switch
    {
        Text text => $" \"{text.text}\"",
        Image image when image.sprite != null => " =" + image.sprite.name,
        Image image => FormattableString.Invariant($" {image.fillAmount:0.##}"),
        Slider slider => FormattableString.Invariant($" {slider.value}"),
        Button button when !button.interactable => " (off)",
        AudioSource source when source.volume != 1f => FormattableString.Invariant($" volume {source.volume}"),
        Transform transform when transform.eulerAngles.y != 0 => $" turned {transform.eulerAngles.y:0}°",
        PickPassengers bus => $" picked {bus.numberOfPassengersPicked}",
        Statistics stats when stats.finishedRace => " (finished)",
        GameManager when GameManager.isLevelFailed => " (level failed)",
        _ => "",
    };
}
