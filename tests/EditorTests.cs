/*
 * Drives the editor through Game.Run with pixel commands and checks the grid, the slots, the part
 * configurer's text and the saved file. GameTest gives each test a fresh data folder and a freshly
 * started game, deletes the folder afterwards, and supplies pixel positions that match the layout
 * Game builds. Tests run one at a time because the engine's scene, input and data path are static
 * and shared by all of them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as example/ does: a fresh editor scene, its ships saved in a folder of its own.
public abstract class GameTest : System.IDisposable
{
    protected GameTest()
    {
        // A random folder under the temp path keeps one test's saved ships out of the next test's
        // sight.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Game.Start();
    }

    public void Dispose()
    {
        // The folder exists only if the test saved something.
        if (Directory.Exists(Application.persistentDataPath))
            Directory.Delete(Application.persistentDataPath, true);
    }

    /// <summary>
    /// These are the slots' world positions (-1, ±0.2) at 300 pixels per unit about the screen
    /// centre (400, 300).
    /// </summary>
    public const string CockpitSlot = "100 360", ThrusterSlot = "100 240";
    /// <summary>
    /// Cell centres are 48 pixels apart, starting from cell (0, 0) at (232, 132); for example,
    /// Cell(3, 4) is "376 324".
    /// </summary>
    public static string Cell(int x, int y) => $"{232 + 48 * x} {132 + 48 * y}";

    /// <summary>
    /// Returns the placing parts still waiting in the named slot, identified by their parent's
    /// name.
    /// </summary>
    public static PlaceOnGrid[] InSlot(string slot) => Engine.Scene.Select(o => o.GetComponent<PlaceOnGrid>()).Where(p => p && p.transform.parent.name == slot).ToArray();

    /// <summary>
    /// Lists grid contents ordered by x, then y, so the expected strings do not depend on the order
    /// of placement.
    /// </summary>
    public static string Grid() => string.Join(" ", GridGenerator.GridArray.OrderBy(g => g.x).ThenBy(g => g.y).Select(g => $"{g.partType.name}({g.x},{g.y})"));

    // Every part on the grid stands at the centre of its cell.
    public static void AssertSnapped()
    {
        foreach (GridGenerator.GridGameObject g in GridGenerator.GridArray)
        {
            // A cell's centre in world units is its index × 0.16 - 0.56, so cell (3, 4) sits at
            // (-0.08, 0.08).
            Assert.Equal(g.x * 0.16 - 0.56, g.part.transform.position.x, 4);
            Assert.Equal(g.y * 0.16 - 0.56, g.part.transform.position.y, 4);
        }
    }
}

public class EditorTests : GameTest
{
    [Fact]
    public void PlacingAPartSnapsItToItsCellSelectsItAndRefillsTheSlot()
    {
        // "x" is not a number, so this drag is an unknown command and nothing is placed.
        Game.Run("drag " + CockpitSlot + " x 330");
        Assert.Empty(GridGenerator.GridArray);
        // Pixel (386, 330) is world (-0.047, 0.1), which is off centre but still inside cell (3,
        // 4).
        Game.Run("drag " + CockpitSlot + " 386 330");
        Assert.Equal("Cockpit(3,4)", Grid());
        AssertSnapped();
        Assert.Same(GridGenerator.GridArray[0].part, GridGenerator.selectedPart.part);
        Assert.Single(InSlot("Cockpit Slot"));

        PartCreator thrusters = Engine.Scene.Select(o => o.GetComponent<PartCreator>()).Last(p => p);
        // The thruster slot shows one part and counts 2 more. After the first and second drags one
        // part is still shown, with the count at 1 and then 0; the third drag leaves the slot
        // empty.
        for (int i = 0; i < 3; i++)
        {
            Game.Run("drag " + ThrusterSlot + " " + Cell(i, 0));
            Assert.Equal(i < 2 ? 1 : 0, InSlot("Thruster Slot").Length);
            Assert.Equal(i < 2 ? 1 - i : 0, thrusters.partCount);
        }
        Assert.Equal("Thruster(0,0) Thruster(1,0) Thruster(2,0) Cockpit(3,4)", Grid());
    }

    [Fact]
    public void DraggingAPlacedPartMovesOrSwapsItElseItGoesBack()
    {
        Game.Run("drag " + CockpitSlot + " " + Cell(3, 4));
        Game.Run("drag " + ThrusterSlot + " " + Cell(4, 4));
        Game.Run("drag " + Cell(3, 4) + " " + Cell(3, 3));
        Assert.Equal("Cockpit(3,3) Thruster(4,4)", Grid());
        Game.Run("drag " + Cell(3, 3) + " " + Cell(4, 4));
        Assert.Equal("Thruster(3,3) Cockpit(4,4)", Grid());
        AssertSnapped();

        // (430, 330) lies inside the cockpit's own cell and (700, 50) is off the grid, so neither
        // moves it. The slot's thruster, dropped onto the occupied cell, returns to the slot at y
        // -0.2.
        Game.Run("drag " + Cell(4, 4) + " 430 330");
        Game.Run("drag " + Cell(4, 4) + " 700 50");
        Game.Run("drag " + ThrusterSlot + " " + Cell(4, 4));
        Assert.Equal("Thruster(3,3) Cockpit(4,4)", Grid());
        AssertSnapped();
        Assert.Equal(-0.2f, InSlot("Thruster Slot").Single().transform.position.y, 4);
    }

    [Fact]
    public void ClickingAPartShowsItInThePanelAndClickingElsewhereClearsIt()
    {
        TextMesh panel = PartConfigurer.pc.GetComponent<TextMesh>();
        Game.Run("drag " + ThrusterSlot + " " + Cell(3, 3));
        // (150, 500) is empty space left of the grid, so clicking it clears both the selection and
        // the panel.
        Game.Run("click 150 500");
        Assert.Null(GridGenerator.selectedPart);
        Assert.Equal("", panel.text);

        Game.Run("click " + Cell(3, 3));
        Assert.Equal("Thruster\nRotation: 0\nThrust: None", panel.text);
        // (700, 300) is on the panel, so this click keeps the selection.
        Game.Run("click 700 300");
        Assert.Equal("Thruster\nRotation: 0\nThrust: None", panel.text);
        Assert.NotNull(GridGenerator.selectedPart);
    }

    [Fact]
    public void SavingWritesThePlacedPartsAndLoadsTheTestSceneButNotForAnEmptyGrid()
    {
        // With nothing placed, saving writes no file and the editor stays loaded.
        Game.SaveButton.SaveShip();
        Assert.False(File.Exists(Application.persistentDataPath + "/Ships/Ship.Ship"));
        Assert.Contains(Engine.Scene, o => o.GetComponent<GridGenerator>());

        Game.Run("drag " + CockpitSlot + " " + Cell(3, 4));
        Game.Run("drag " + ThrusterSlot + " " + Cell(3, 3));
        Game.SaveButton.SaveShip();
        string json = File.ReadAllText(Application.persistentDataPath + "/Ships/Ship.Ship");
        // KeyCode None is written as 0.
        Assert.Contains("{\"PartTypeName\":\"Thruster\",\"x\":3,\"y\":3,\"Rotation\":0,\"Controls\":[{\"Name\":\"Thrust\",\"Key\":0}]}", json);
        Assert.Contains("{\"PartTypeName\":\"Cockpit\",\"x\":3,\"y\":4,", json);
        Assert.Contains(Engine.Scene, o => o.GetComponent<ShipGenerator>());
    }
}
