/*
 * Saves the builder grid as the ship file and then switches to the test scene. Each grid entry
 * becomes a ShipSaveFile part, which ShipGenerator later reloads. An empty grid does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveButton : MonoBehaviour
{
    ShipSaveFile ship;
    GridGenerator.GridGameObject[] grid;
    GridGenerator.GridGameObject gridGameObject;

    public void SaveShip()
    {
        grid = GridGenerator.GridArray.ToArray();
        if (grid.Length != 0)
        {
            ship = new ShipSaveFile();
            ship.Parts = new ShipSaveFile.Part[grid.Length];
            for (int i = 0; i < grid.Length; i++)
            {
                gridGameObject = grid[i];
                // Rotation is read from the part's live component rather than from the entry; the
                // part type is stored by its asset name.
                ship.Parts[i] = new ShipSaveFile.Part(gridGameObject.partType.name, gridGameObject.x, gridGameObject.y, gridGameObject.part.Rotation, gridGameObject.Controls);
            }
            ShipSaving.SaveShipSaveFile(ship);
            SceneManager.LoadScene("Test Scene");
        }
    }
}
