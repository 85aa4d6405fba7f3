/*
 * Drives the game from typed text. The constructor clears Host, registers builders for scenes 0
 * and 1, and loads scene 0, so commands can run as soon as a GameHost exists. Run splits a line
 * into words, and the first word picks the action: an input action, a message or UI value on an
 * object found by name, a write to a static field, frame stepping, or a printed snapshot. Wait
 * advances the loop in fixed 1/60 s frames. Show prints game state and the UI parts of active
 * objects.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Does the host's part that Unity plays in the real game: registers the two scenes, loads the
/// first, steps the loop and turns typed commands into the player's input.
/// </summary>
public partial class GameHost
{
    public const float FrameTime = 1f / 60f;

    public GameHost()
    {
        Host.Reset();
        // Index 0 is the title and index 1 the dungeon; SingletonManager reloads the active index
        // to go down a floor.
        Host.RegisterScene(0, BuildTitle);
        Host.RegisterScene(1, BuildDungeon);
        Host.Load(0);
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public string Run(string line)
    {
        // Runs of spaces give no empty words, so a blank line yields an empty array and
        // FirstOrDefault gives null, which case null ignores.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "press":
                    // A missing argument throws IndexOutOfRangeException, which the catch below
                    // turns into a "cannot do" reply.
                    InputAction.Press(words[1]);
                    break;
                case "move":
                case "look":
                    // For example, move 1 0 holds Move at (1, 0), and look 0 -1 holds Look at (0,
                    // -1).
                    InputAction.Hold(words[0] == "move" ? "Move" : "Look", new Vector2(Number(words[1]), Number(words[2])));
                    break;
                case "click":
                    // Calls the named method on the object's components, passing the fourth word,
                    // if any, as Argument converts it.
                    Find(words[1]).SendMessage(words[2], words.Length > 3 ? Argument(words[3]) : null);
                    break;
                case "select":
                    EventSystem.current.SetSelectedGameObject(Find(words[1]));
                    break;
                case "slide":
                    Find(words[1]).GetComponent<Slider>().value = Number(words[2]);
                    break;
                case "toggle":
                    // Any word other than on, including off or a typo, switches the toggle off.
                    Find(words[1]).GetComponent<Toggle>().isOn = words[2] == "on";
                    break;
                case "set":
                    string[] parts = words[1].Split('.');
                    // The word has the form Type.field, for example RoomManager.currentDepth; the
                    // field may be private but must be static, and an unknown type or field ends
                    // in a NullReferenceException.
                    FieldInfo field = typeof(RoomManager).Assembly.GetType(parts[0]).GetField(parts[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    // The text is parsed invariantly into the field's type, so set
                    // RoomManager.currentDepth 3 stores the int 3.
                    field.SetValue(null, Convert.ChangeType(words[2], field.FieldType, CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "show":
                    return Show(words.Length > 1 ? Find(words[1]) : null);
                default:
                    return $"unknown command: {line}\n";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is NullReferenceException || e is FormatException)
        {
            return $"cannot do: {line}\n";
        }
        return "";
    }

    public void Wait(float seconds)
    {
        // Rounds to whole frames, so 0.5 s runs 30 frames and 0.01 s runs 1; the loop ends early
        // once the game quits.
        for (int i = 0; i < Math.Round(seconds / FrameTime) && !Host.quit; i++)
        {
            Host.Frame(FrameTime);
        }
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Turns a missing object into the NullReferenceException that Run reports as "cannot do".
    /// </summary>
    private static GameObject Find(string name) => GameObject.Find(name) ?? throw new NullReferenceException();

    // What a button or an animation event hands over: an object by name, a flag or a number.
    private static object Argument(string text)
    {
        // An object of that name wins, so a word naming an object is never parsed; otherwise true
        // or false, then a float, else the text itself.
        if (GameObject.Find(text) is GameObject target)
        {
            return target;
        }
        if (bool.TryParse(text, out bool flag))
        {
            return flag;
        }
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : text;
    }

    private string Show(GameObject only)
    {
        StringBuilder text = new StringBuilder();
        if (only == null)
        {
            AudioSource music = GameObject.Find("MusicManager")?.GetComponent<MusicManager>().musicSource;
            // A volume never set leaves the out value at 0, so it prints as 0 dB.
            mixer.GetFloat("Music", out float musicVolume);
            mixer.GetFloat("SFX", out float sfxVolume);
            GameObject player = GameObject.Find("Player");
            text.AppendLine(Invariant($"scene {SceneManagerIndex()}, time scale {Time.timeScale}, selected {EventSystem.current?.currentSelectedGameObject?.name ?? "none"}"));
            text.AppendLine(Invariant($"music {(music != null && music.isPlaying ? music.clip.name : "stopped")} at {music?.time ?? 0:0.00}s, mixer Music {musicVolume:0.#} dB, SFX {sfxVolume:0.#} dB"));
            text.AppendLine(Invariant($"player {(player != null ? player.transform.position.ToString() : "none")}, coins {CoinManager.coins}, health {PlayerHealth.health}, depth {RoomManager.currentDepth}, killed {RoomManager.enemiesKilled}, time played {RoomManager.timePlayed:0.0}s"));
            text.AppendLine($"cursor {(Cursor.visible ? "visible" : "hidden")}, {Cursor.lockState}");
            text.AppendLine("prefs " + string.Join(", ", PlayerPrefs.All.Select(p => Invariant($"{p.Key}={p.Value:0.##}"))));
        }
        else
        {
            text.AppendLine($"{only.name} at {only.transform.position}");
        }
        // With an object given, only it and its active descendants are listed; otherwise every
        // active object in Host.Objects.
        var shown = Host.Objects.Where(g => g.activeInHierarchy && (only == null || Within(g.transform, only.transform))).ToList();
        text.AppendLine("objects " + string.Join(", ", shown.Select(g => g.name)));
        foreach (GameObject g in shown)
        {
            // Each component adds a part or null; nulls are dropped, and objects with no part get
            // no detail line.
            string details = string.Join(", ", new[]
            {
                g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI label && label.enabled ? $"\"{label.text}\"" : null,
                g.GetComponent<Slider>() is Slider slider ? Invariant($"value {slider.value:0.##}") : null,
                g.GetComponent<Toggle>() is Toggle toggle ? (toggle.isOn ? "on" : "off") : null,
                g.GetComponent<Animator>() is Animator animator && animator.state != "" ? $"playing {animator.state}" : null,
                g.GetComponent<Image>() is Image image && image.enabled ? Invariant($"image alpha {image.color.a:0.##}") : null,
                g.GetComponent<SpriteRenderer>() is SpriteRenderer sprite ? Invariant($"alpha {sprite.color.a:0.##}") : null,
            }.Where(d => d != null));
            if (details != "")
            {
                text.AppendLine($"  {g.name}: {details}");
            }
        }
        return text.ToString();
    }

    private static bool Within(Transform t, Transform top) => t != null && (t == top || Within(t.parent, top));

    private static int SceneManagerIndex() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    private static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
}
