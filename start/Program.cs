/*
 * Runs the game without a window. The scene is built once, then each line read from standard input
 * goes to Commands.Run. Run looks up scene objects by name, acts on them through the stub Engine
 * and prints results to the console. Load must come first, since every command finds its buttons,
 * dropdowns and labels in the scene it fills. Each command ends with one extra frame, so its
 * effects reach the Update-driven labels before the next command runs.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The start: loads the scene, as Unity would, then plays it with commands typed one a line.
Scene_Loader.Load();
// The loop ends when ReadLine returns null at the end of input.
string line;
while ((line = Console.ReadLine()) != null) Commands.Run(line);

/// <summary>
/// The typed commands; after each, game time runs on by at least one frame.
/// </summary>
public static class Commands
{
    public static void Run(string line)
    {
        // Only the first space splits, so "click Dropdown Button" keeps "Dropdown Button" whole as
        // the argument. An empty line leaves words[0] empty and falls to the unknown-command
        // branch.
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                // Inactive buttons are searched too, so a hidden button is still found. Click then
                // does nothing, since OnPointerClick needs the button active and interactable.
                var button = UnityEngine.Object.FindObjectsOfType<Button>(true).FirstOrDefault(b => b.name == argument);
                if (button == null) Console.WriteLine("no button named \"" + argument + "\"");
                else Engine.Click(button);
                break;
            case "wait":
                // Invariant culture makes "3.5" parse the same way on every locale.
                if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) Engine.Wait(seconds);
                else Console.WriteLine("usage: wait SECONDS");
                break;
            case "key":
                Engine.PressKey();
                break;
            case "select":
                var numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (numbers.Length == 2 && int.TryParse(numbers[0], out var value) && int.TryParse(numbers[1], out var placeholderValue))
                {
                    GameObject.Find("Dropdown").GetComponent<TMP_Dropdown>().value = value;
                    GameObject.Find("Dropdown With Placeholder").GetComponent<TMP_Dropdown>().value = placeholderValue;
                }
                else Console.WriteLine("usage: select A B");
                break;
            case "type":
                var typed = argument.Split(' ', 2);
                TMP_InputValidator validator = typed[0] == "digit" ? new TMP_DigitValidator()
                    : typed[0] == "phone" ? new TMP_PhoneNumberValidator() : null;
                if (validator == null || typed.Length != 2)
                {
                    Console.WriteLine("usage: type digit|phone TEXT");
                    break;
                }
                // As TMP's input field does: each character in turn, the validator writing text and caret.
                var text = "";
                var caret = 0;
                // The validator's returned character is ignored; only text and caret, passed by
                // ref, are printed. For "type digit 12a3" the tests expect "123 (caret 3)".
                foreach (var ch in typed[1]) validator.Validate(ref text, ref caret, ch);
                Console.WriteLine(text + " (caret " + caret + ")");
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command \"" + words[0] + "\": click NAME, wait SECONDS, key, select A B, type digit|phone TEXT, show");
                break;
        }
        // This frame runs after every command, even a rejected one, so "wait 1" advances 1 s plus
        // one frame.
        Engine.Frame();
    }

    static void Show()
    {
        // Only active labels are listed, grouped under their parent's name. Labels at the top
        // level come under a null key and print with no heading or indent.
        foreach (var group in UnityEngine.Object.FindObjectsOfType<TMP_Text>(false).GroupBy(label => label.transform.parent))
        {
            if (group.Key != null) Console.WriteLine(group.Key.name + ":");
            foreach (var label in group) Console.WriteLine((group.Key != null ? "  " : "") + label.name + ": " + label.text);
        }
        var music = GameObject.Find("(!)Music Player").GetComponent<AudioSource>();
        Console.WriteLine("music: " + (music.isPlaying ? music.clip.name : "none"));
        Console.WriteLine("map canvas: " + GameObject.Find("(!)Game Manager").GetComponent<GameManager>().Map_Canvas.renderMode);
        // A button counts as open by the same test that Button.OnPointerClick applies.
        foreach (var button in UnityEngine.Object.FindObjectsOfType<Button>(true))
            Console.WriteLine("button " + button.name + ": " + (button.IsActive() && button.interactable ? "open" : "locked"));
    }
}
