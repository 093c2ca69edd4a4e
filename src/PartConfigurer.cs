/*
 * Shows the selected grid part's settings on this object's TextMesh, as its type name, its
 * rotation and one line per control key; ResetConfiguration blanks the text.
 */
using UnityEngine;

public class PartConfigurer : MonoBehaviour
{
    public static PartConfigurer pc;

    void Awake()
    {
        pc = this;
    }

    public void UpdateConfiguration()
    {
        // Needs a selected part: with selectedPart null, reading partType below throws.
        GridGenerator.GridGameObject part = GridGenerator.selectedPart;
        string configuration = part.partType.name + "\nRotation: " + part.Rotation;
        if (part.Controls != null)
            foreach (Ship.Control control in part.Controls)
                configuration += "\n" + control.Name + ": " + control.Key;
        GetComponent<TextMesh>().text = configuration;
    }
    public void ResetConfiguration()
    {
        GetComponent<TextMesh>().text = string.Empty;
    }
}
