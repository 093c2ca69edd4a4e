/*
 * Checks ShipSaving's files and the ships generated from them in the Test Scene: which parts join
 * into groups and with how many joints, where the parts stand, what controls they carry, and how
 * groups leaving the play area are moved across it. Generate writes a design straight to the
 * unnamed save file and loads the scene, bypassing the editor.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShipTests : GameTest
{
    /// <summary>
    /// Builds a part with no controls, unturned unless a rotation is given.
    /// </summary>
    static ShipSaveFile.Part Part(string type, int x, int y, int rotation = 0) => new ShipSaveFile.Part(type, x, y, rotation, new Ship.Control[0]);

    // The saved ship, generated in the "Test Scene" as the game loads it, after one frame.
    static ShipGenerator Generate(params ShipSaveFile.Part[] parts)
    {
        ShipSaving.SaveShipSaveFile(new ShipSaveFile { Parts = parts });
        SceneManager.LoadScene("Test Scene");
        Engine.Frame();
        // By the time this returns, one frame has run in the new scene.
        return Engine.Scene.Select(o => o.GetComponent<ShipGenerator>()).First(g => g);
    }

    // Each group as its parts' cells, and the number of joints in it.
    static string Groups(ShipGenerator generator) => string.Join(" | ", generator.Pgcs.Select(g =>
        string.Join(" ", g.PartGroup.Select(p => $"{p.pos.x},{p.pos.y}").OrderBy(s => s)) + " joints " + g.PartGroup.Sum(p => p.part.GetComponents<FixedJoint2D>().Length)));

    [Fact]
    public void ShipFilesAreSavedLoadedAndDeletedWhereTheirFolderAndNameSay()
    {
        // A fresh data folder has no default file, so loading reports false.
        Assert.False(ShipSaving.LoadShipSaveFile());
        ShipSaving.SaveShipSaveFile(new ShipSaveFile { Name = "Default", Parts = new[] { Part("Cockpit", 1, 2) } });
        // Saved with folder Fleet and name Shuttle, which becomes Fleet/Shuttle.Ship in the data
        // folder.
        ShipSaving.SaveShipSaveFile(new ShipSaveFile { Name = "Shuttle", Parts = new ShipSaveFile.Part[0] }, "Fleet", "Shuttle");
        Assert.True(File.Exists(Application.persistentDataPath + "/Fleet/Shuttle.Ship"));

        Assert.True(ShipSaving.LoadShipSaveFile());
        Assert.Equal("Default", ShipSaving.LoadedShipSaveFile.Name);
        Assert.Equal(2, ShipSaving.LoadedShipSaveFile.Parts[0].y);
        Assert.True(ShipSaving.LoadShipSaveFile("Fleet", "Shuttle"));
        Assert.Equal("Shuttle", ShipSaving.LoadedShipSaveFile.Name);

        // Deleting the named file leaves the default file in place, and the reverse holds below.
        ShipSaving.DeleteShipSaveFile("Fleet", "Shuttle");
        Assert.False(ShipSaving.LoadShipSaveFile("Fleet", "Shuttle"));
        Assert.True(ShipSaving.LoadShipSaveFile());
        ShipSaving.DeleteShipSaveFile();
        Assert.False(ShipSaving.LoadShipSaveFile());
    }

    [Fact]
    public void TheSavedDesignIsGeneratedAsJoinedPartGroupsWithItsControls()
    {
        Game.Run("drag " + CockpitSlot + " " + Cell(3, 4));
        Game.Run("drag " + ThrusterSlot + " " + Cell(3, 3));
        Game.Run("drag " + ThrusterSlot + " " + Cell(4, 4));
        // The last part placed, the thruster at (4, 4), is still selected. Its Thrust key is
        // changed from None before saving and is read back from the generated part below.
        GridGenerator.selectedPart.Controls[0].Key = (KeyCode)32;
        Game.SaveButton.SaveShip();
        ShipGenerator generator = Engine.Scene.Select(o => o.GetComponent<ShipGenerator>()).First(g => g);

        // The thruster at (3, 3) points N to the cockpit at (3, 4) and joins it with one joint.
        // The thruster at (4, 4) faces the empty cell (4, 5), so it forms a group of its own.
        Assert.Equal("3,3 3,4 joints 1 | 4,4 joints 0", Groups(generator));
        GameObject thruster = generator.Pgcs[1].PartGroup[0].part;
        // 3.64 is the generator's x of 3 plus 4 cells of 0.16, and 0.64 is 4 cells of 0.16 up from
        // its y of 0.
        Assert.Equal(3.64, thruster.transform.position.x, 4);
        Assert.Equal(0.64, thruster.transform.position.y, 4);
        Assert.Equal((KeyCode)32, thruster.GetComponent<PartController>().Controls.Single(c => c.Name == "Thrust").Key);
        // IsMainShip is checked only after a further frame has run.
        Engine.Frame();
        Assert.True(generator.Pgcs[0].IsMainShip);
        Assert.False(generator.Pgcs[1].IsMainShip);
    }

    [Fact]
    public void PartsJoinThroughConnectableSidesTurnedWithThePart()
    {
        // Three parts in a row give two joints, one per neighbouring pair, and a 2 by 2 square
        // gives four.
        Assert.Equal("0,0 1,0 2,0 joints 2", Groups(Generate(Part("Cockpit", 0, 0), Part("Cockpit", 1, 0), Part("Cockpit", 2, 0))));
        ShipGenerator square = Generate(Part("Cockpit", 0, 0), Part("Cockpit", 1, 0), Part("Cockpit", 0, 1), Part("Cockpit", 1, 1));
        Assert.Equal("0,0 0,1 1,0 1,1 joints 4", Groups(square));
        // No part appears twice in the square's single group.
        Assert.Equal(4, square.Pgcs[0].PartGroup.Distinct().Count());

        // A thruster connects on its N side only: turned 180 it joins the cockpit below it, turned 90 the one east of it.
        Assert.Equal("0,0 0,1 joints 1", Groups(Generate(Part("Cockpit", 0, 0), Part("Thruster", 0, 1, 180))));
        Assert.Equal("0,0 joints 0 | 0,1 joints 0", Groups(Generate(Part("Cockpit", 0, 0), Part("Thruster", 0, 1))));
        Assert.Equal("0,0 1,0 joints 1", Groups(Generate(Part("Thruster", 0, 0, 90), Part("Cockpit", 1, 0))));

        ShipGenerator generator = Generate(Part("Cockpit", -1, 5));
        // Turning by 90 takes E to N and N to W, which is counterclockwise with y up.
        Assert.Equal(PartType.Direction.N, generator.Rotated(PartType.Direction.E, 90));
        Assert.Equal(PartType.Direction.W, generator.Rotated(PartType.Direction.N, 90));
        Assert.Equal(PartType.Direction.N, generator.Rotated(PartType.Direction.W, 270));
        Assert.Equal(PartType.Direction.S, generator.Opposite(PartType.Direction.N));
        Assert.Equal(PartType.Direction.E, generator.Opposite(PartType.Direction.W));
        Assert.Equal(2, generator.GetArrayPosition(new Vector2(-1, 5), new Vector2(2, 2), new Vector2(1, -5)));
        Assert.Equal(1, generator.GetArrayPosition(new Vector2(1, 1), new Vector2(2, 2)));
    }

    [Fact]
    public void AnEmptySavedShipFailsToGenerate()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // The finally block restores standard output even if generation throws, so later tests
        // still write to the console.
        try { Generate(); }
        finally { Console.SetOut(console); }
        // Debug.Log writes to the console, so the failure message lands in the redirected writer.
        Assert.Contains("Ship Generation Failed!", log.ToString());
    }

    [Fact]
    public void PartGroupsLeavingThePlayAreaAreMovedAcrossIt()
    {
        // The play area reaches 1 + 4/3 across and 1 + 1 up from the centre; the generator stands at x = 3.
        ShipGenerator generator = Generate(Part("Cockpit", 0, 0), Part("Thruster", 1, 0));
        GameObject cockpit = generator.Pgcs[0].PartGroup[0].part, thruster = generator.Pgcs[1].PartGroup[0].part;
        // The parts are generated at x 3 and 3.16, past the right edge. After one frame they are
        // moved left by the full width, 2 × 7/3 = 14/3, to about -1.67 and -1.51.
        Assert.Equal(3 - 14 / 3.0, cockpit.transform.position.x, 4);
        Assert.Equal(3.16 - 14 / 3.0, thruster.transform.position.x, 4);

        thruster.transform.position = new Vector2(-2.5f, 2.5f);
        Engine.Frame();
        // From (-2.5, 2.5), past the left and top edges, the thruster moves right by 14/3 to about
        // 2.17 and down by the full height of 4 to -1.5.
        Assert.Equal(-2.5 + 14 / 3.0, thruster.transform.position.x, 4);
        Assert.Equal(-1.5, thruster.transform.position.y, 4);
        cockpit.transform.position = new Vector2(0, -2.5f);
        Engine.Frame();
        // From y -2.5, below the bottom edge, the cockpit moves up by 4 to 1.5.
        Assert.Equal(1.5, cockpit.transform.position.y, 4);
    }
}
