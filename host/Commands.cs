// The host's commands: what the engine does when the player clicks, drags, waits or leaves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the text commands typed at the host: each command line is split into words, the named
/// object is looked up, and the command acts on that object's UI components or on the engine.
/// </summary>
public static class Commands
{
    /// <summary>Game time of one frame.</summary>
    public const float FrameSeconds = 0.1f;

    /// <summary>Runs one command line; false once the game has quit.</summary>
    public static bool Run(string line, TextWriter output)
    {
        // Splits on spaces into at most four words, so the fourth keeps the rest of the line:
        // "send Sign SetLabel Open now" gives send, Sign, SetLabel and "Open now". Runs of spaces
        // between the first words count as one break.
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and also skips the FlushDestroyed call at the end.
        if (words.Length == 0)
        {
            return true;
        }
        string arg = words.Length > 1 ? words[1] : null;
        // Whatever the command, its second word is looked up as an object name; target stays null
        // when there is no second word or nothing matches it.
        GameObject target = arg == null ? null : GameObject.Find(arg);
        switch (words[0])
        {
            case "click":
                Button button = target?.GetComponent<Button>();
                // A disabled button is refused with the same message as a missing one.
                if (button == null || !button.interactable)
                {
                    output.WriteLine("no clickable button at " + arg);
                    break;
                }
                Engine.Guard(button.onClick.Invoke, null);
                break;
            case "slide":
                Slider slider = target?.GetComponent<Slider>();
                if (slider == null)
                {
                    output.WriteLine("no slider at " + arg);
                    break;
                }
                // The value is parsed inside the lambda given to Engine.Guard, so a missing or
                // malformed third word fails within that call.
                Engine.Guard(() => slider.value = float.Parse(words[2], CultureInfo.InvariantCulture), null);
                break;
            case "send":
                if (target == null)
                {
                    output.WriteLine("no object at " + arg);
                    break;
                }
                // The third word is the message name and the optional rest of the line its single
                // string argument; with no rest the argument is null.
                target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                break;
            case "wait":
                // Seconds become whole frames of FrameSeconds each, rounded: "wait 1.5" runs 15
                // frames, while "wait 0.04" and any negative time run none.
                for (int frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameSeconds); frames > 0; frames--)
                {
                    Engine.Frame(FrameSeconds);
                }
                break;
            case "pause":
            case "resume":
                // Both words share one call; the flag is true only for pause.
                Engine.Pause(words[0] == "pause");
                break;
            case "show":
                if (arg != null && target == null)
                {
                    output.WriteLine("no object at " + arg);
                    break;
                }
                // With a name, only that object is printed; with none, each object from
                // Engine.Roots() is printed.
                foreach (GameObject root in arg != null ? new List<GameObject> { target } : Engine.Roots())
                {
                    Show(root, 0, output);
                }
                break;
            case "quit":
                Engine.Quit();
                // Returns before FlushDestroyed, telling the caller to stop reading commands.
                return false;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        // Reached after every other command, including unknown ones and those that printed an
        // error.
        Engine.FlushDestroyed();
        return true;
    }

    /// <summary>Prints an active object and its active children, with what they show.</summary>
    static void Show(GameObject go, int depth, TextWriter output)
    {
        // Two spaces of indent per depth level, then the name; the parts below are appended to
        // this single line, giving output such as     OK "Go" [button].
        string line = new string(' ', depth * 2) + go.name;
        Text text = go.GetComponent<Text>();
        Image image = go.GetComponent<Image>();
        Button button = go.GetComponent<Button>();
        Slider slider = go.GetComponent<Slider>();
        // Newlines are escaped so a multi-line label still prints on one line; the colour is added
        // only when its text is not "white".
        if (text != null) line += " \"" + text.text.Replace("\n", "\\n") + "\"" + (text.color.ToString() == "white" ? "" : " (" + text.color + ")");
        if (image != null) line += " [image " + (image.sprite == null ? "none" : image.sprite.name) + (image.color.ToString() == "white" ? "" : ", " + image.color) + "]";
        if (button != null) line += button.interactable ? " [button]" : " [button, disabled]";
        // The value is printed in the invariant culture; the bounds use plain string conversion.
        if (slider != null) line += " [slider " + slider.value.ToString(CultureInfo.InvariantCulture) + " in " + slider.minValue + ".." + slider.maxValue + "]";
        output.WriteLine(line);
        // Only children active in their own right are descended into; the object passed in is
        // printed even when it is inactive.
        foreach (Transform child in go.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Show(child.gameObject, depth + 1, output);
            }
        }
    }
}
