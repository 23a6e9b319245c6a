/*
 * Turns one typed line into UI actions or a text picture of the screen. Run is an iterator, and
 * Program steps it with MoveNext once per frame, so a command that yields spans several frames.
 * Anything a command throws ends it, and Program prints the message. Find resolves a name or slash
 * path against Player's active roots, and type and tap act on the object it returns. Screen walks
 * the same roots depth first through Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ChartAndGraph;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The typed commands: each runs over one or more frames, and screen tells what shows.
/// </summary>
public static class Commands
{
    public static IEnumerator Run(string line)
    {
        // The line is split into at most three pieces, so the last keeps its spaces: "type
        // mUserName a b" gives type, mUserName and "a b". A blank line gives one empty word, which
        // the empty case ignores.
        string[] words = line.Trim().Split(new[] { ' ' }, 3);
        switch (words[0])
        {
            case "type":
                Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "tap":
                GameObject target = Find(words[1]);
                // The count defaults to 1. "tap LogIn 3" finds the object once and taps it three
                // times, yielding after each tap so that every tap gets its own frame.
                for (int i = words.Length > 2 ? int.Parse(words[2]) : 1; i > 0; i--)
                {
                    Tap(target);
                    yield return null;
                }
                break;
            case "swipe":
                EasyTouch.RaiseSwipeEnd(new Gesture { swipe = words[1] == "left" ? EasyTouch.SwipeDirection.Left : EasyTouch.SwipeDirection.Right });
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                break;
            case "pause":
            case "resume":
                Player.Pause(words[0] == "pause");
                break;
            case "wait":
                // The seconds parse with a '.' decimal point whatever the machine's culture. "wait
                // 0.5" then yields frame by frame until half a second of real time has passed.
                float end = Time.realtimeSinceStartup + float.Parse(words[1], CultureInfo.InvariantCulture);
                while (Time.realtimeSinceStartup < end) yield return null;
                break;
            case "screen":
                Console.Write(Screen());
                break;
            case "quit":
                Player.quit = true;
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>The active object of that name; a path of names joined by / for one that repeats.</summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject found = Player.Roots.Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<Transform>())
            .Select(t => t.gameObject).FirstOrDefault(go => Matches(go.transform, names, names.Length - 1));
        if (found == null) throw new ArgumentException("no active object " + path);
        return found;
    }

    /// <summary>
    /// Compares names from the last toward the first while climbing parents, so a path may start
    /// below a root. "Status/CURRENT_STATUS" matches a CURRENT_STATUS whose parent is Status,
    /// whatever lies above it. Running out of parents before running out of names gives false.
    /// </summary>
    static bool Matches(Transform t, string[] names, int last)
    {
        if (last < 0) return true;
        return t != null && t.name == names[last] && Matches(t.parent, names, last - 1);
    }

    // A button clicks, a toggle turns on, a pointer handler gets the press.
    static void Tap(GameObject target)
    {
        // A button wins over a toggle on the same object, and a toggle is only ever turned on. An
        // object with neither and no pointer-down handler makes the last call throw, which ends
        // the command.
        Button button = target.GetComponent<Button>();
        Toggle toggle = target.GetComponent<Toggle>();
        if (button != null) button.onClick.Invoke();
        else if (toggle != null) toggle.isOn = true;
        else target.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
    }

    public static string Screen()
    {
        var text = new StringBuilder();
        text.AppendLine("scene " + Player.loadedScene + ", " + UnityEngine.Screen.orientation);
        // The dialog root is left out of the tree walk below and summed up here instead. An active
        // buttonGroup means the confirm and cancel pair is listed; otherwise the single button is.
        if (Dialog.Instance != null && Dialog.Instance.dialogContent.activeSelf)
        {
            text.AppendLine("dialog: " + Dialog.Instance.title.text + " / " + Dialog.Instance.message.text
                + (Dialog.Instance.buttonGroup.activeSelf ? " [confirmButton] [cancelButton]" : " [singleButton]"));
        }
        if (Loading.Instance != null && Loading.Instance.gameObject.activeSelf) text.AppendLine("loading");
        foreach (GameObject root in Player.Roots.Where(r => r.activeSelf && r.GetComponent<Dialog>() == null))
        {
            Show(root.transform, root.name, text);
        }
        return text.ToString();
    }

    /// <summary>
    /// A row or a toggle decides the whole line and stops the walk there, so its children are not
    /// shown. Otherwise an input, a non-white image, a text, a graph and a bar chart can each add a
    /// line before the active children are walked.
    /// </summary>
    static void Show(Transform t, string path, StringBuilder text)
    {
        RowCallback row = t.GetComponent<RowCallback>();
        Toggle toggle = t.GetComponent<Toggle>();
        InputField input = t.GetComponent<InputField>();
        Text label = t.GetComponent<Text>();
        GraphChart graph = t.GetComponent<GraphChart>();
        BarChart bar = t.GetComponent<BarChart>();
        if (row != null)
        {
            text.AppendLine(path + ": " + row.rowName.text + " | " + row.rowValue.text);
            return;
        }
        if (toggle != null)
        {
            // A toggle shows with its label.
            Text toggleLabel = t.GetComponentInChildren<Text>();
            text.AppendLine(path + (toggle.isOn ? " [on]" : " [off]") + (toggleLabel != null ? " " + toggleLabel.text : string.Empty));
            return;
        }
        if (input != null) text.AppendLine(path + " [" + input.text + "]");
        Image image = t.GetComponent<Image>();
        if (image != null && !image.color.Equals(Color.white)) text.AppendLine(path + " " + image.color);
        if (label != null) text.AppendLine(path + ": " + label.text);
        if (graph != null)
        {
            foreach (var category in graph.DataSource.Categories)
            {
                // Each point prints as day/month hour:minute followed by the value with at most
                // three decimals, so 12.3456 becomes 12.346.
                text.AppendLine(path + " " + category.Key + ": " + string.Join(", ", category.Value.Select(p =>
                    p.Key.ToString("dd/MM HH:mm", CultureInfo.InvariantCulture) + " " + p.Value.ToString("0.###", CultureInfo.InvariantCulture))));
            }
        }
        if (bar != null)
        {
            // Prints one part per bar category, with its value in each group joined by slashes:
            // values 2 and 0.5 in two groups give name=2/0.5.
            text.AppendLine(path + ": " + string.Join(", ", bar.DataSource.Values.Select(v =>
                v.Key + "=" + string.Join("/", v.Value.Select(x => x.ToString("0.###", CultureInfo.InvariantCulture))))));
        }
        // Of the scroll's pages only the current one shows.
        HorizontalScrollSnap snap = t.GetComponent<HorizontalScrollSnap>();
        IEnumerable<Transform> children = t.Cast<Transform>();
        // Only the child at CurrentPage is walked. Page 1 shows the second child, and a page past
        // the last child shows none.
        if (snap != null) children = children.Skip(snap.CurrentPage).Take(1);
        foreach (Transform child in children.Where(c => c.gameObject.activeSelf))
        {
            Show(child, path + "/" + child.name, text);
        }
    }
}
