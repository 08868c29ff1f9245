// The host's part that Unity and the Inspector play: the scene, frames, typed input, a status line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the scene that Build makes and drives it from text commands, each stepping frames through
/// Engine.Frame and answering with the status line.
/// </summary>
public static class Game
{
    static GameManager gm;
    /// <summary>
    /// Maps a click word to the object that must be active for the click and the handler it calls.
    /// </summary>
    static Dictionary<string, (GameObject button, Action click)> buttons;
    static CultureInfo inv = CultureInfo.InvariantCulture;

    public static void Main()
    {
        Build();
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    // Prefabs are inactive objects that the game clones and activates.
    public static void Build()
    {
        // Clears the old scene and clock so Build can start over; PlayerPrefs are kept, since
        // Reset leaves their file alone.
        Engine.Reset();
        Application.identifier = "com.example.blocks";
        var ground = Make("Ground", null, 0, -0.5f, -6);
        // Layer 8 is the only bit of the player's mask below, so of these colliders only the
        // ground matches it.
        ground.layer = 8;
        Box(ground, new Vector3(8, 0.1f, 11), false);
        // In the stub camera, 10 up over z -6, pixel 300,480 looks at x 0, z -6 and 80 pixels make
        // a unit: pixel 300,80 lands on z -11.
        Make("Main Camera", null, 0, 10, -6).AddComponent<Camera>();

        var player = Make("Player", null, 0, 0, -11);
        player.AddComponent<Player>().layerMask = 1 << 8;
        Box(player, new Vector3(0.6f, 1, 0.6f), true);

        // These references are set before the first frame, so they are in place when the manager's
        // Awake and Start run.
        gm = Make("GameManager").AddComponent<GameManager>();
        gm.pFg = Make("Progress").AddComponent<Image>();
        gm.scoreText = Make("Score").AddComponent<Text>();
        gm.levelText = Make("Level").AddComponent<Text>();
        gm.dragToStartText = Make("DragToStart").AddComponent<Text>();
        // These three start inactive; Status lists them under shown only once the game activates
        // them.
        gm.levelCompetedPanel = Make("LevelCompleted", null, 0, 0, 0, false);
        gm.rateUsPopup = Make("RateUs", null, 0, 0, 0, false);
        gm.bombImage = Make("Bomb", null, 0, 0, 0, false).AddComponent<Image>();
        // Cells are x, z pairs: Ell puts blocks at 0,0 0,0.5 0,1 0.5,0 and 1,0.
        gm.shapeList = new()
        {
            Shape<Shape>("Dot", 0, 0),
            Shape<Shape>("Line", -0.5f, 0, 0, 0, 0.5f, 0),
            Shape<Shape>("Square", 0, 0, 0.5f, 0, 0, 0.5f, 0.5f, 0.5f),
            Shape<Shape>("Ell", 0, 0, 0, 0.5f, 0, 1, 0.5f, 0, 1, 0)
        };
        // i / 2 runs from -2 to 2: the centre once and, for every other i, one block on each arm,
        // 17 in all.
        var cross = Shape<ActiveShape>("Cross", Enumerable.Range(-4, 9).SelectMany(i => i == 0 ? new[] { 0f, 0 } : new[] { i / 2f, 0, 0, i / 2f }).ToArray());
        cross.animationType = AnimationType.ROTATE;
        var bars = Shape<ActiveShape>("Bars");
        bars.animationType = AnimationType.UP_DOWN;
        // Rows are the shape's children, so at its z -5.75 they stand at world z -3 and -8.
        bars.toGoUpList = new() { Row(bars, 2.75f) };
        bars.toGoDownList = new() { Row(bars, -2.25f) };
        gm.activeShapeList = new() { cross, bars };
        gm.colorList = new() { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0) };
        gm.blockMaterial = new Material();
        gm.particleMaterial = new Material();
        var hit = Make("HitParticle", null, 0, 0, 0, false);
        gm.hitParticleGo = hit.AddComponent<ParticleSystem>();
        hit.AddComponent<ParticleManager>();
        gm.confettiPs = Make("Confetti").AddComponent<ParticleSystem>();
        gm.confettiPs.duration = 2;
        Make("AdManager").AddComponent<AdManager>();

        // The bomb's lambda reads AdManager.instance when clicked, not while Build runs.
        buttons = new()
        {
            ["next"] = (gm.levelCompetedPanel, gm.levelCompletedPanelClicked),
            ["rate"] = (gm.rateUsPopup, gm.rateusClicked),
            ["privacy"] = (Make("Privacy"), gm.ppClicked),
            ["bomb"] = (gm.bombImage.gameObject, () => AdManager.instance.ShowIncentivizedAdForExplodeAll())
        };
        // Runs Awake, Start and a first Update on everything built before anyone reads Status.
        Engine.Frame();
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        g.SetActive(active);
        return g;
    }

    static void Box(GameObject g, Vector3 size, bool trigger)
    {
        var c = g.AddComponent<Collider>();
        c.size = size;
        c.isTrigger = trigger;
    }

    // A block at each x, z pair of cells; active shapes stand mid-field.
    static T Shape<T>(string name, params float[] cells) where T : Shape, new()
    {
        var s = Make(name, null, 0, 0, typeof(T) == typeof(Shape) ? 0 : -5.75f, false).AddComponent<T>();
        Blocks(s.transform, cells);
        return s;
    }

    static Transform Row(Shape s, float z)
    {
        var row = Make("Row", s.transform, 0, 0, z).transform;
        // Seven blocks, x -1.5 to 1.5.
        Blocks(row, Enumerable.Range(-3, 7).SelectMany(i => new[] { i / 2f, 0 }).ToArray());
        return row;
    }

    static void Blocks(Transform parent, float[] cells)
    {
        for (int i = 0; i < cells.Length; i += 2)
        {
            var b = Make("Block", parent, cells[i], 0, cells[i + 1]);
            b.AddComponent<Block>();
            Box(b, new Vector3(0.45f, 0.45f, 0.45f), false);
        }
    }

    public static string Run(string line)
    {
        // A blank line gives no words, so w[0] throws and is answered as a bad command.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "press":
                    Input.mousePosition = Point(w);
                    Input.touching = true;
                    Engine.Frame();
                    break;
                case "move":
                    var from = Input.mousePosition;
                    var step = Point(w) - from;
                    // Steps of at most 8 pixels on the longer axis, one frame each: 80 pixels take
                    // 10 frames; a zero move runs none.
                    for (int i = 1, n = (int)Math.Ceiling(Math.Max(Math.Abs(step.x), Math.Abs(step.y)) / 8); i <= n; i++)
                    {
                        Input.mousePosition = from + step * ((float)i / n);
                        Engine.Frame();
                    }
                    break;
                case "release":
                    Input.touching = false;
                    Engine.Frame();
                    break;
                case "key":
                    // Upper-casing lets key r parse; the key is down for one frame only, since
                    // Frame clears Input.keys.
                    Input.keys.Add(Enum.Parse<KeyCode>(w[1].ToUpper()));
                    Engine.Frame();
                    break;
                case "click":
                    // A hidden button refuses the click; an unknown name throws
                    // KeyNotFoundException.
                    if (!buttons[w[1]].button.activeInHierarchy)
                    {
                        return w[1] + " is not shown";
                    }
                    buttons[w[1]].click();
                    Engine.Frame();
                    break;
                case "wait":
                    // Seconds times the frame rate, rounded: at 60 frames a second, wait 1.5 runs
                    // 90 frames and wait 0.0167 runs one.
                    for (int i = (int)Math.Round(float.Parse(w[1], inv) * Engine.FrameRate); i > 0; i--)
                    {
                        Engine.Frame();
                    }
                    break;
                case "look":
                    return "player " + Pixel(Player.instance.transform) + " | blocks " + string.Join(" ", Object.FindObjectsOfType<Block>().Select(b => Pixel(b.transform)));
                default:
                    return "unknown command: " + line;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is KeyNotFoundException)
        {
            return "bad command: " + line;
        }
        return Status();
    }

    static Vector3 Point(string[] w)
    {
        return new Vector3(float.Parse(w[1], inv), float.Parse(w[2], inv), 0);
    }

    static string Pixel(Transform t)
    {
        var p = Camera.main.WorldToScreenPoint(t.position);
        // Math.Round rounds halves to even: 300.5 prints as 300.
        return Math.Round(p.x) + "," + Math.Round(p.y);
    }

    public static string Status()
    {
        var p = Player.instance.transform.position;
        var shown = new[] { ("start", gm.dragToStartText.gameObject), ("panel", gm.levelCompetedPanel), ("rateus", gm.rateUsPopup), ("bomb", gm.bombImage.gameObject) }
            .Where(s => s.Item2.activeInHierarchy).Select(s => s.Item1);
        // Invariant culture writes a decimal point, the form Run parses.
        return string.Format(inv, "{0} | {1} | progress {2:0.00} | player {3:0.00} {4:0.00} | blocks {5} | shown: {6}{7}", gm.levelText.text, gm.scoreText.text,
            gm.pFg.fillAmount, p.x, p.z, Object.FindObjectsOfType<Block>().Length, string.Join(" ", shown), gm.confettiPs.isPlaying ? " | confetti" : "");
    }
}
