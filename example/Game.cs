// Plays the Unity engine's part, and no more: it holds the game's part type assets, builds the editor scene and
// the "Test Scene" (engine scenes are not written), turns commands on standard input into mouse actions and frames,
// and prints what the screen shows. Every action is done by the game's own classes in src/.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static state here lasts for the whole process. The tests call Start once per test, which
/// registers the part type assets again under the same keys and loads the editor again.
/// </summary>
public static class Game
{
    /// <summary>
    /// Set each time the editor scene is built. Run's save command and the tests use it to call
    /// SaveShip directly, without clicking a button.
    /// </summary>
    public static SaveButton SaveButton;

    static void Main()
    {
        Start();
        System.Console.WriteLine("Ships are saved under " + Application.persistentDataPath);
        System.Console.WriteLine(Layout());
        string command;
        // Runs until standard input ends. Each command is echoed and followed by what the scene
        // shows, so a script of commands yields a trace of the game.
        while ((command = System.Console.ReadLine()) != null)
        {
            System.Console.WriteLine("> " + command);
            Run(command);
            System.Console.WriteLine(Show());
        }
    }

    // The game's assets and scenes, and the editor with its first frame run.
    public static void Start()
    {
        // The thruster's only control is named Thrust. Its Controller is a bare engine object
        // named after PartController, not a prefab.
        PartType.Control thrust = new PartType.Control { Names = new[] { "Thrust" }, Controller = new UnityEngine.Object { name = nameof(PartController) } };
        // Part types are registered before the scenes are built because AddSlot looks its type up
        // in Resources, and Load gives null for a path not yet added. Cockpit connects on all four
        // sides; Thruster connects on its N side only.
        AddPartType("Cockpit", new PartType.Control[0], PartType.Direction.N, PartType.Direction.E, PartType.Direction.S, PartType.Direction.W);
        AddPartType("Thruster", new[] { thrust }, PartType.Direction.N);
        Engine.Scenes["Editor"] = Editor;
        Engine.Scenes["Test Scene"] = TestScene;
        // The editor is loaded and given one frame before Layout, Run or the tests read it.
        Engine.Load("Editor");
        Engine.Frame();
    }

    // No art: a part's prefabs hold only the components that the game's scripts use.
    static void AddPartType(string name, PartType.Control[] controls, params PartType.Direction[] connectable)
    {
        PartType partType = ScriptableObject.CreateInstance<PartType>();
        partType.name = name;
        partType.Controls = controls;
        partType.ConnectableDirections = connectable.ToList();
        partType.PlanningPrefab = Engine.Prefab(name, typeof(SpriteRenderer), typeof(PlaceOnGrid));
        partType.GeneratorPrefab = Engine.Prefab(name, typeof(Rigidbody2D));
        // A PartController goes on the generator prefab only when the type has controls, so a
        // generated cockpit gets none and Show lists no controls for it.
        if (controls.Length > 0)
            partType.GeneratorPrefab.AddComponent<PartController>();
        Resources.Assets["Part Types/" + name] = partType;
    }

    static void Editor()
    {
        // With orthographicSize 1 on the 600-pixel-high screen, one unit is 300 pixels, so a
        // 0.16-unit grid cell is 48 pixels.
        new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>().orthographicSize = 1;
        GridGenerator grid = new GameObject("Grid", typeof(GridGenerator)).GetComponent<GridGenerator>();
        grid.width = grid.height = 8;
        // World (-1, 0.2) maps to pixel (100, 360) and (-1, -0.2) to (100, 240). The cockpit slot
        // never runs out, while the thruster slot holds 2 more parts after its first.
        AddSlot("Cockpit Slot", new Vector2(-1, 0.2f), true, 0);
        AddSlot("Thruster Slot", new Vector2(-1, -0.2f), false, 2);
        GameObject panel = new GameObject("Part Configurer", typeof(SpriteRenderer), typeof(TextMesh), typeof(PartConfigurer));
        // The panel covers world x 0.8 to 1.3 and y -0.5 to 0.5, which is pixels 640 to 790 across
        // and 150 to 450 up.
        panel.transform.position = new Vector2(1.05f, 0);
        panel.GetComponent<SpriteRenderer>().size = new Vector2(0.5f, 1);
        SaveButton = new GameObject("Save Button", typeof(SaveButton)).GetComponent<SaveButton>();
    }

    static void AddSlot(string name, Vector2 position, bool infinite, int partCount)
    {
        PartCreator slot = new GameObject(name, typeof(PartCreator)).GetComponent<PartCreator>();
        slot.transform.position = position;
        // The part type comes from the slot name's first word, so "Thruster Slot" loads "Part
        // Types/Thruster".
        slot.PartType = Resources.Load<PartType>("Part Types/" + name.Split(' ')[0]);
        slot.infinite = infinite;
        slot.partCount = partCount;
    }

    // The ship generator stands outside the play area, so that the first frame brings the ship round.
    static void TestScene()
    {
        Camera camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        camera.orthographicSize = 1;
        PlanetGenerator planet = new GameObject("Planet", typeof(PlanetGenerator)).GetComponent<PlanetGenerator>();
        planet.radius = 100;
        GameObject generator = UnityEngine.Object.Instantiate(Engine.Prefab("Ship Generator", typeof(ShipGenerator)), new Vector2(3, 0), Quaternion.identity, null);
        ShipContainer container = new GameObject("Ship Container", typeof(ShipContainer)).GetComponent<ShipContainer>();
        container.ShipGenerator = generator.GetComponent<ShipGenerator>();
        container.Camera = camera;
        container.Planet = planet;
    }

    // Commands in screen pixels: drag X1 Y1 X2 Y2, click X Y, save, frames N.
    public static void Run(string command)
    {
        string[] words = command.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // Numbers are kept only when every word after the command parses as an integer. A single
        // bad word, as in "drag 100 360 x 330", leaves none, so the count checks below fail and
        // the command is reported as unknown.
        int[] numbers = words.Skip(1).All(word => int.TryParse(word, out _)) ? words.Skip(1).Select(int.Parse).ToArray() : new int[0];
        // This check comes after the parse, which does no harm on an empty line because Skip(1) of
        // no words gives an empty array.
        if (words.Length == 0)
            return;
        // A click or drag spans three frames: the press at the start point, then (for a drag) the
        // pointer at the end point, then the release. The game's scripts therefore see the press
        // and the release in separate frames.
        if ((words[0] == "drag" && numbers.Length == 4) || (words[0] == "click" && numbers.Length == 2))
        {
            Mouse(numbers[0], numbers[1]);
            Input.buttonDown = true;
            Engine.Frame();
            if (words[0] == "drag")
                Mouse(numbers[2], numbers[3]);
            Engine.Frame();
            Input.buttonUp = true;
            Engine.Frame();
        }
        else if (words[0] == "save")
            SaveButton.SaveShip();
        else if (words[0] == "frames" && numbers.Length == 1)
            for (int i = 0; i < numbers[0]; i++)
                Engine.Frame();
        else
            System.Console.WriteLine("unknown command: " + command);
    }

    static void Mouse(int x, int y)
    {
        Input.mousePosition = new Vector3(x, y);
    }

    /// <summary>
    /// This is the inverse of Camera.ScreenToWorldPoint, rounded to whole pixels. With the editor
    /// camera, world (-1, 0.2) gives (-300 + 400, 60 + 300) = (100, 360).
    /// </summary>
    static Vector2 Pixel(Vector2 world)
    {
        float pixelsPerUnit = Screen.height / (2 * Camera.main.orthographicSize);
        Vector2 fromCamera = world - (Vector2)Camera.main.transform.position;
        return new Vector2(Mathf.Round(fromCamera.x * pixelsPerUnit + Screen.width / 2f), Mathf.Round(fromCamera.y * pixelsPerUnit + Screen.height / 2f));
    }

    /// <summary>
    /// Returns every component of type T on every object in the loaded scene, in scene order.
    /// </summary>
    static IEnumerable<T> All<T>() => Engine.Scene.SelectMany(o => o.GetComponents<T>());

    public static string Layout()
    {
        List<string> lines = new List<string> { $"screen {Screen.width} x {Screen.height} pixels, y up" };
        GridGenerator grid = GridGenerator.Grid;
        // The grid's lower-left corner, taking a cell as 0.16 units, so half of an 8-cell grid is
        // 0.64. With the grid at the origin, cell (0, 0) is centred at (-0.56, -0.56), which is
        // pixel (232, 132).
        Vector2 corner = grid.transform.position - new Vector3(grid.width * 0.08f, grid.height * 0.08f);
        // The cell size in pixels is the gap between the pixels of 0.16 units and of 0, which is
        // 48 here.
        lines.Add($"grid {grid.width} x {grid.height}: cell (0, 0) centred at pixel {Pixel(corner + new Vector2(0.08f, 0.08f))}, each cell {Pixel(new Vector2(0.16f, 0)).x - Pixel(Vector2.zero).x} pixels on");
        foreach (PartCreator slot in All<PartCreator>())
            lines.Add($"{slot.name} at pixel {Pixel(slot.transform.position)}: " + (slot.infinite ? "infinite" : slot.partCount + " parts after the first"));
        SpriteRenderer panel = PartConfigurer.pc.GetComponent<SpriteRenderer>();
        lines.Add($"part configurer panel from pixel {Pixel(panel.transform.position - (Vector3)(panel.size * 0.5f))} to {Pixel(panel.transform.position + (Vector3)(panel.size * 0.5f))}");
        return string.Join("\n", lines);
    }

    public static string Show()
    {
        List<string> lines = new List<string>();
        // Only the Test Scene holds a ShipGenerator, so when none is found the editor is what is
        // showing.
        ShipGenerator generator = All<ShipGenerator>().FirstOrDefault();
        if (generator == null)
        {
            foreach (PlaceOnGrid part in All<PlaceOnGrid>())
            {
                // A part found in GridArray is on the grid. Any other placing part is reported by
                // its parent's name, the slot it waits in.
                GridGenerator.GridGameObject cell = GridGenerator.GridArray.Find(gridPart => gridPart.part == part);
                lines.Add($"  {part.PartType.name} at {(Vector2)part.transform.position} " + (cell != null ? $"in cell ({cell.x}, {cell.y})" : "in " + part.transform.parent.name));
            }
            // The ?. keeps a null panel text from failing, and the text's lines are joined by
            // commas so the panel stays on one line.
            lines.Add("  panel: " + PartConfigurer.pc.GetComponent<TextMesh>().text?.Replace("\n", ", "));
        }
        else if (generator.Pgcs != null)
        {
            List<ShipGenerator.Part> parts = generator.Pgcs.SelectMany(group => group.PartGroup).ToList();
            // Names a part by its type and cell when it belongs to a group, otherwise by its
            // GameObject name, so each joint is shown by the cells it links.
            string Name(GameObject part) => parts.Find(p => p.part == part) is ShipGenerator.Part p ? $"{p.partType.name} ({p.pos.x}, {p.pos.y})" : part.name;
            foreach (PartGroupController group in generator.Pgcs)
            {
                lines.Add($"  {group.name}" + (group.IsMainShip ? " (main ship)" : ""));
                foreach (ShipGenerator.Part part in group.PartGroup)
                    lines.Add($"    {Name(part.part)} at {(Vector2)part.part.transform.position}, turned {part.rot}"
                        + string.Concat(part.part.GetComponents<PartController>().SelectMany(controller => controller.Controls).Select(control => $", {control.Name}: {control.Key}"))
                        + string.Concat(part.part.GetComponents<FixedJoint2D>().Select(joint => ", joined to " + Name(joint.connectedBody.gameObject))));
            }
        }
        return string.Join("\n", lines);
    }
}
