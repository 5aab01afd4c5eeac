// The host's part, which Unity's player and editor do for the real game: it builds the two scenes
// in code (menu = build index 0, game = 1; no art, sprites are blank placeholders), runs the frame
// loop at 50 frames a second and carries out typed input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CartoonFX;
using Script;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    readonly TextWriter output;
    readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>
    {
        ["Play"] = () => Object.FindObjectOfType<PressStart>().PressButton(1),
        ["Exit"] = () => Object.FindObjectOfType<PressStart>().Exit(),
        ["Continue"] = () => Object.FindObjectOfType<GameController>().Continue(),
        ["Restart"] = () => Object.FindObjectOfType<GameController>().Restart(),
    };

    public Host(TextWriter output = null)
    {
        this.output = output ?? TextWriter.Null;
        Screen.width = 1920;
        Screen.height = 1080;
        Engine.Boot(Menu, Game);
    }

    public static void Main()
    {
        var host = new Host(Console.Out);
        for (var line = Console.ReadLine(); line != null && !Application.quitCalled; line = Console.ReadLine())
        {
            Console.WriteLine("> " + line);
            try
            {
                host.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>Carries out one command.</summary>
    public void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var command = words.FirstOrDefault() ?? "";
        if (words.Length - 1 != Arguments(command) && !(command == "hit" && words.Length == 4))
            throw new FormatException($"'{line}' is not a command: mouse X Y, click, key Escape, frames N, hit A B [N], hover NAME, leave NAME, button NAME, show");
        switch (command)
        {
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "click":
                Input.leftButtonDown = true;
                break;
            case "key":
                Input.keys.Add(Enum.Parse<KeyCode>(words[1]));
                break;
            case "frames":
                for (var n = int.Parse(words[1]); n > 0 && !Application.quitCalled; n--) Engine.Frame(0.02f);
                break;
            case "hit":
                Engine.Collide(Live(words[1]), Live(words[2], words.Length > 3 ? int.Parse(words[3]) : 0));
                break;
            case "hover":
                Engine.SendToObject(Live(words[1]), "OnMouseEnter");
                break;
            case "leave":
                Engine.SendToObject(Live(words[1]), "OnMouseExit");
                break;
            case "button":
                if (!buttons.ContainsKey(words[1]) || Live(words[1]).name != words[1]) throw new ArgumentException($"no button {words[1]} on the screen");
                buttons[words[1]]();
                break;
            case "show":
                Show();
                break;
        }
    }

    static int Arguments(string command) => command switch
    {
        "click" or "show" => 0,
        "key" or "frames" or "hover" or "leave" or "button" => 1,
        "mouse" or "hit" => 2,
        _ => -2,
    };

    /// <summary>The n-th live object whose name begins with the prefix.</summary>
    static GameObject Live(string prefix, int n = 0) =>
        Engine.Objects.Where(o => o.activeInHierarchy && o.name.StartsWith(prefix)).ElementAtOrDefault(n)
        ?? throw new ArgumentException($"no live object {n} named {prefix}...");

    void Show()
    {
        string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        string At(Vector3 p) => $"({F(p.x)}, {F(p.y)})";
        var names = new Dictionary<Color, string> { [Color.blue] = "blue", [Color.red] = "red", [Color.yellow] = "yellow" };
        var lines = new List<(string, object)>
        {
            ("scene", Engine.Scene),
            ("markers", Engine.Objects.Count(o => o.activeInHierarchy && o.name == "Point(Clone)")),
        };
        var game = Object.FindObjectOfType<GameController>();
        if (game != null)
        {
            var ball = game.MainBullet;
            var boss = Object.FindObjectOfType<Boss>();
            var paddle = Object.FindObjectOfType<Player>();
            var cards = Engine.Find<Cards>().ToList();
            lines.AddRange(new (string, object)[]
            {
                ("rating", game.RatingText.text), ("damage", game.DamageText.text), ("hearts", game.HeartText.text),
                ("level", game.LevelText.text), ("speed", game.SpeedText.text), ("state", game.State),
                ("panels", string.Join(" ", new[] { game.WinUI, game.GameOverUI, game.PauseUI }.Where(p => p.activeSelf).Select(p => p.name).DefaultIfEmpty("none"))),
                ("boss", boss == null ? "none" : boss.transform.Find("Canvas/Damage").GetComponent<TextMeshProUGUI>().text),
                ("ball", $"{(ball.ballIsActive ? "moving" : "waiting")} at {At(ball.transform.position)}, speed {F(ball.GetComponent<Rigidbody2D>().velocity.magnitude)}"),
                ("paddle", $"x {F(paddle.transform.position.x)}, animation {paddle.transform.Find("Player").GetComponent<Animator>().playing ?? "none"}"),
                ("circles", string.Join(", ", Engine.Find<Circle>().Select((c, i) => (c, i)).GroupBy(x => names.GetValueOrDefault(x.c.Color, "other"))
                    .Select(g => $"{g.Key} {g.Count()} [{string.Join(" ", g.Select(x => $"#{x.i}:{x.c.Health}"))}]").DefaultIfEmpty("none"))),
                ("buffs", string.Join(", ", Engine.Find<Buff>().Select(b => $"{b.GetType().Name} at {At(b.transform.position)}").DefaultIfEmpty("none"))),
                ("blocks", string.Join(", ", Engine.Find<Block>().Select(b => $"{b.GetType().Name} at {At(b.transform.position)}").DefaultIfEmpty("none"))),
            });
            if (cards.Count > 0)
                lines.Add(("cards", string.Join(" | ", cards.Select(c => $"{c.gameObject.name}{(c.IsHover ? " (highlighted)" : "")}: {c.TextUI.text}"))));
        }

        foreach (var (what, value) in lines) output.WriteLine($"{what}: {value}");
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static void MainCamera() => Make("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

    /// <summary>An inactive child that prefabs are kept under, out of the frame loop.</summary>
    static Transform Prefabs()
    {
        var holder = Make("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    static void Menu()
    {
        var menu = Make("Menu").AddComponent<PressStart>();
        Make("Play", menu.transform);
        Make("Exit", menu.transform);
        var arrow = Make("ArrowGenerator", null, 0, -4).AddComponent<ArrowGenerator>();
        arrow.point = Make("Point", Prefabs());
        arrow.points = new List<GameObject>();
        MainCamera();
    }

    static void Game()
    {
        var prefabs = Prefabs();
        MainCamera();
        Make("BuffController").AddComponent<BuffController>();

        var game = Make("GameController").AddComponent<GameController>();
        var hud = Make("Canvas");
        TextMeshProUGUI Label(string name) => Make(name, hud.transform).AddComponent<TextMeshProUGUI>();
        (game.RatingText, game.DamageText, game.HeartText, game.LevelText, game.SpeedText) =
            (Label("Rating"), Label("Damage"), Label("Hearts"), Label("Level"), Label("Speed"));
        GameObject Panel(string name, params string[] buttonNames)
        {
            var panel = Make(name, hud.transform);
            foreach (var button in buttonNames) Make(button, panel.transform);
            panel.SetActive(false);
            return panel;
        }

        game.WinUI = Panel("WinUI", "Restart");
        game.GameOverUI = Panel("GameOverUI", "Restart");
        game.PauseUI = Panel("PauseUI", "Continue");

        game.Boss = Make("Boss", prefabs, 7.5f, 3, "Boss").AddComponent<Boss>();
        Make("Damage", Make("Canvas", game.Boss.transform).transform).AddComponent<TextMeshProUGUI>();
        game.Bonus = Make("Bonus", prefabs);
        foreach (var (name, x) in new[] { ("Card1", -3f), ("Card2", 3f) })
        {
            var card = Make(name, game.Bonus.transform, x).AddComponent<Cards>();
            card.TextUI = card.gameObject.AddComponent<Text>();
            Make("Highlight", card.transform).SetActive(false);
        }

        game.Bomb = Make("Bomb", prefabs);
        game.Buffs = new[] { BuffPrefab<BuffDamage>(prefabs), BuffPrefab<BuffMagnit>(prefabs), BuffPrefab<BuffReroll>(prefabs), BuffPrefab<BuffSpeed>(prefabs), BuffPrefab<BuffX>(prefabs) };

        var grid = Make("GridBuilder", null, -8.5f, 4.5f).AddComponent<GridBuilder>();
        grid.circle = Make("Circle", prefabs, 0, 0, "Block").AddComponent<Circle>();
        grid.circle.gameObject.AddComponent<SpriteRenderer>();
        typeof(GridBuilder).GetField("blocks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(grid, new[] { BlockPrefab<Block>(prefabs), BlockPrefab<BlockCreator>(prefabs) });
        var creator = Make("BlockCreator", grid.transform, 7, -6.1f).AddComponent<BlockCreator>();
        (creator.X, creator.Y) = (3, 8);

        var paddle = Make("Paddle", null, 0, -4.5f, "Player").AddComponent<Player>();
        var sprite = Make("Player", paddle.transform);
        sprite.AddComponent<Animator>();
        sprite.AddComponent<SpriteRenderer>().size = new Vector2(2, 0.3f);

        var ball = Make("Ball", null, 0, -4, "Ball").AddComponent<BallController>();
        ball.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        (ball.playerObject, ball.Bomb, ball.point, ball.points) = (paddle.gameObject, game.Bomb, Make("Point", prefabs), new List<GameObject>());
        ball.TextObj = Make("Text", prefabs).AddComponent<CFXR_ParticleText>();
        ball.TextObj.gameObject.AddComponent<ParticleSystem>();
        (game.MainBullet, grid._ball, paddle.ball) = (ball, ball, ball);

        var wall = Make("RightWall", null, 7, 0).AddComponent<RightWall>();
        wall.gameObject.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 10);
    }

    static GameObject BuffPrefab<T>(Transform prefabs) where T : Buff, new()
    {
        var buff = Make(typeof(T).Name, prefabs);
        buff.AddComponent<T>();
        buff.AddComponent<Rigidbody2D>();
        return buff;
    }

    static Block BlockPrefab<T>(Transform prefabs) where T : Block, new()
    {
        var block = Make(typeof(T).Name, prefabs).AddComponent<T>();
        Make("Highlight", block.transform).SetActive(false);
        return block;
    }
}
