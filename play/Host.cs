// The console host: starts the game and plays Unity's part (frames, taps, pointers, sliders, tilt, the back key,
// and a text view of the screen), one command a line from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using RenmeTra.UI;
using Run.Components.Run.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// One frame at 60 frames per second, about 0.0167 seconds; wait turns its seconds into a whole
    /// number of frames of this length.
    /// </summary>
    public const float FrameSeconds = 1f / 60f;

    public static void Main()
    {
        // The save folder comes from the MILAREL_SAVE_DIR environment variable when it is set,
        // otherwise from a milarel folder under local application data; SaveData keeps its JSON
        // files here, and the folder is set and created before Boot runs.
        Application.persistentDataPath = Environment.GetEnvironmentVariable("MILAREL_SAVE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "milarel");
        Directory.CreateDirectory(Application.persistentDataPath);
        Boot();
        // Reads until input ends or a line is just "quit", with surrounding spaces ignored; output
        // is written as it comes, since Execute ends its own text with a newline.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            Console.Write(Execute(line));
        }
    }

    public static GameObject Boot()
    {
        // A portrait 1080 by 1920 screen; PadController divides the reference resolution by these
        // sizes to map pointer positions.
        Screen.width = 1080;
        Screen.height = 1920;
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
    }

    /// <summary>Runs one command; what it prints comes back as text.</summary>
    public static string Execute(string line)
    {
        // Empty words are dropped, so a blank or all-space line has no first word and does
        // nothing.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsing uses the invariant culture, so "0.5" reads the same everywhere; a bad number
        // throws FormatException and a missing word throws IndexOutOfRangeException, and both are
        // printed as messages below.
        float Number(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
        // Pointer events take their screen position from the third and fourth words, as in "press
        // MoveArea 540 300".
        PointerEventData Pointer() => new PointerEventData { position = new Vector2(Number(2), Number(3)) };
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "wait":
                    // Seconds are rounded to whole frames: "wait 1" runs 60 frames and "wait 0.1"
                    // runs 6, while zero or a negative time runs none.
                    for (var frames = (int)Math.Round(Number(1) / FrameSeconds); frames > 0; frames--)
                    {
                        Player.Frame(FrameSeconds);
                    }
                    break;
                case "tap":
                    var button = Find<Button>(words[1]);
                    // A button that is not interactable is reported and not clicked, so its
                    // listeners do not run.
                    if (!button.interactable)
                    {
                        return "not interactable: " + words[1] + "\n";
                    }
                    button.onClick.Invoke();
                    break;
                case "press":
                    Find<IPointerDownHandler>(words[1]).OnPointerDown(Pointer());
                    break;
                case "drag":
                    Find<IDragHandler>(words[1]).OnDrag(Pointer());
                    break;
                case "release":
                    Find<IPointerUpHandler>(words[1]).OnPointerUp(Pointer());
                    break;
                case "slide":
                    Find<Slider>(words[1]).value = Number(2);
                    break;
                case "tilt":
                    Input.acceleration = new Vector3(Number(1), Number(2), Number(3));
                    break;
                case "back":
                    // Escape is pressed and then exactly one frame is run, so the key is seen
                    // during that frame.
                    Input.PressKey(KeyCode.Escape);
                    Player.Frame(FrameSeconds);
                    break;
                case "show":
                    return Show();
                default:
                    return "unknown command: " + words[0] + "\n";
            }
        }
        catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
        {
            return e.Message + "\n";
        }
        return string.Empty;
    }

    /// <summary>The topmost active object of that name with a T on it.</summary>
    static T Find<T>(string name)
    {
        // Among active objects with that name, the last one in Player.Objects that carries a T is
        // chosen.
        var found = Player.Objects.Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<T>()).LastOrDefault(c => c != null);
        // If nothing matches, InvalidOperationException is thrown, and Execute catches it and
        // prints its message.
        return found != null ? found : throw new InvalidOperationException("not on screen: " + name);
    }

    /// <summary>The active UI, one object a line, indented under its parent, with texts, buttons and sliders;
    /// then the player's position and state during a run.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        // Each active canvas is walked two levels down, through its layers; only the layers'
        // children are printed as roots, not the canvas or the layers themselves.
        foreach (var canvas in Player.Objects.Where(g => g.activeInHierarchy && g.GetComponent<UICanvas>() != null))
        {
            foreach (Transform layer in canvas.transform)
            {
                foreach (Transform ui in layer)
                {
                    Show(ui, 0, text);
                }
            }
        }
        // Every object in Player.Objects that has a RunPlayer adds one line, with no check that it
        // is active.
        foreach (var player in Player.Objects.Select(g => g.GetComponent<RunPlayer>()).Where(p => p != null))
        {
            text.Append("Player ").Append(player.transform.position).Append(' ').Append(player.AnimationState).Append('\n');
        }
        return text.ToString();
    }

    static void Show(Transform item, int depth, StringBuilder text)
    {
        // An inactive item hides its whole subtree, because its children are never visited.
        if (!item.gameObject.activeInHierarchy)
        {
            return;
        }
        // Two spaces per depth level; a layer's direct child is at depth 0.
        text.Append(' ', depth * 2).Append(item.name);
        var label = item.GetComponent<Text>();
        if (label != null)
        {
            // Newlines inside a text are written as \n, so each object stays on one line.
            text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
        }
        if (item.GetComponent<Button>() != null)
        {
            text.Append(" [button]");
        }
        var slider = item.GetComponent<Slider>();
        if (slider != null)
        {
            // The invariant culture keeps the decimal separator a dot.
            text.Append(" [slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(']');
        }
        text.Append('\n');
        foreach (Transform child in item)
        {
            Show(child, depth + 1, text);
        }
    }
}
