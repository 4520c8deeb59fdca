using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: loads GameView, or the scene named as the argument, then runs frames
/// of 0.02 s as the commands read from standard input, one a line, ask. See the README.
/// </summary>
public static class Program
{
    const float FrameLength = 0.02f;
    static GameObject hovered;

    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start(args.Length > 0 ? args[0] : "GameView");
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>Registers the scenes and prefabs, loads the scene and runs the frames that wake and start it.</summary>
    public static void Start(string scene)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Host.Frame(FrameLength);
        Host.Frame(FrameLength);
    }

    /// <summary>Runs one command line; see the README for the commands.</summary>
    public static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string[] args = words.Skip(1).ToArray();
        string rest = string.Join(" ", args);
        switch (words[0])
        {
            case "wait":
                for (int i = (int)Math.Round(float.Parse(args[0]) / FrameLength); i > 0; i--) Host.Frame(FrameLength);
                break;
            case "key":
            case "up":
                Host.SetKey(Enum.Parse<KeyCode>(args[0]), words[0] == "key");
                break;
            case "press":
                Press(Enum.Parse<KeyCode>(args[0]));
                break;
            case "move":
                Pointer(args);
                break;
            case "click":
            case "rclick":
                Pointer(args);
                Press(words[0] == "click" ? KeyCode.Mouse0 : KeyCode.Mouse1);
                break;
            case "scroll":
                Host.SetScrollWheel(float.Parse(args[0]));
                Host.Frame(FrameLength);
                break;
            case "button":
                GameObject.Find(rest).GetComponent<Button>().onClick.Invoke();
                break;
            case "hover":
                if (hovered != null) foreach (var h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
                hovered = args.Length > 0 ? GameObject.Find(rest) : null;
                if (hovered != null) foreach (var h in hovered.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
                break;
            case "show":
                Show(GameObject.Find(rest) ?? throw new ArgumentException("no active object named " + rest), "");
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>Holds the key or mouse button for one frame and lets go of it in the next.</summary>
    static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Frame(FrameLength);
        Host.SetKey(key, false);
        Host.Frame(FrameLength);
    }

    /// <summary>Puts the pointer on the screen pixel that shows world point X Y.</summary>
    static void Pointer(string[] args)
    {
        Host.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(float.Parse(args[0]), float.Parse(args[1]), 0)));
    }

    static void Show(GameObject go, string indent)
    {
        Console.WriteLine($"{indent}{go.name} ({(go.activeSelf ? "active" : "inactive")}) at {go.transform.position}");
        foreach (var c in go.GetComponents<Component>().Skip(1))
            Console.WriteLine($"{indent}  {c.GetType().Name}: {string.Join(", ", Members(c))}");
        foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ");
    }

    /// <summary>Public fields and properties of plain values, and the names of the objects referred to.</summary>
    static IEnumerable<string> Members(Component c)
    {
        foreach (var member in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
        {
            if (member.DeclaringType == typeof(UnityEngine.Object) || member.DeclaringType == typeof(Component)) continue;
            Type type;
            object value;
            if (member is FieldInfo f)
            {
                type = f.FieldType;
                value = f.GetValue(c);
            }
            else if (member is PropertyInfo p && p.GetIndexParameters().Length == 0)
            {
                type = p.PropertyType;
                value = p.GetValue(c);
            }
            else continue;
            if (typeof(UnityEngine.Object).IsAssignableFrom(type)) yield return $"{member.Name}={((UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name)}";
            else if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType && type.Namespace == "UnityEngine") yield return $"{member.Name}={value}";
        }
    }
}
