/*
 * Keeps every part group of the generated ship inside a region around the planet by wrapping a
 * group to the opposite side when its centre leaves. The region reaches the planet radius (scaled
 * down by 100) plus the camera's half-extent in each direction from the world origin, and is
 * recomputed when the screen aspect ratio changes. Part groups come from ShipGenerator; Update
 * keeps asking for them each frame until the list is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipContainer : MonoBehaviour
{
    public ShipGenerator ShipGenerator;
    public Camera Camera;
    public PlanetGenerator Planet;

    Rect AllowedArea;
    float orthagraphicSize;
    float screenAspectRatio;
    Vector2 cameraSize;

    float planetRadius, width, height;
    List<PartGroupController> Pgcs;
    Vector3 centrePoint;

    void Start()
    {
        planetRadius = Planet.radius / 100f;
        orthagraphicSize = Camera.orthographicSize;
        UpdateAllowedArea();
        if (ShipGenerator.Pgcs != null)
            Pgcs = ShipGenerator.Pgcs;
    }
    void Update()
    {
        if (Mathf.Abs(screenAspectRatio - (Screen.width / (float)Screen.height)) > 0.01)
            UpdateAllowedArea();

        if (Pgcs == null || Pgcs.Count == 0)
            Pgcs = ShipGenerator.Pgcs;
        else
        {
            foreach (PartGroupController Pgc in Pgcs)
            {
                // The main ship's centre is its Centre object's position plus the ShipCentre
                // offset; other groups use the middle of their parts' bounding box.
                if (Pgc.IsMainShip)
                    centrePoint = Pgc.Centre.transform.position + Pgc.ShipCentre;
                else
                    centrePoint = GetCentre(Pgc.GOPartGroup);

                // The rectangle is 2 × width wide, so a group whose centre passes -width is moved
                // 2 × width to the right, and the reverse at +width.
                if (centrePoint.x < AllowedArea.xMin)
                    MoveChildren(Pgc.gameObject, new Vector3(AllowedArea.width, 0, 0));
                else if (centrePoint.x > AllowedArea.xMax)
                    MoveChildren(Pgc.gameObject, new Vector3(-AllowedArea.width, 0, 0));

                // yMin holds the top edge and yMax the bottom, so these comparisons read reversed
                // and AllowedArea.height is negative. With height 5, yMin = 5, yMax = -5 and
                // AllowedArea.height = -10, so a centre above 5 is moved down by 10.
                if (centrePoint.y > AllowedArea.yMin)
                    MoveChildren(Pgc.gameObject, new Vector3(0, AllowedArea.height, 0));
                else if (centrePoint.y < AllowedArea.yMax)
                    MoveChildren(Pgc.gameObject, new Vector3(0, -AllowedArea.height, 0));
            }
        }
    }
    void UpdateAllowedArea()
    {
        screenAspectRatio = Screen.width / (float)Screen.height;
        // cameraSize is the camera's half-extent: orthographicSize is half the view height, and
        // multiplying by the aspect ratio gives half the width.
        cameraSize = new Vector2(orthagraphicSize * screenAspectRatio, orthagraphicSize);
        width = planetRadius + cameraSize.x;
        height = planetRadius + cameraSize.y;
        // Setting xMin and then xMax through Rect's setters gives x = -width with a width of 2 ×
        // width. Setting yMin and then yMax leaves y = height and a height of -2 × height.
        AllowedArea = new Rect { xMin = -width, xMax = width, yMin = height, yMax = -height };
    }
    Vector3 GetCentre(List<GameObject> parts)
    {
        if (parts.Count == 1)
            return parts[0].transform.position;
        Bounds bounds = new Bounds(parts[0].transform.position, Vector2.zero);
        for (int i = 0; i < parts.Count; i++)
            bounds.Encapsulate(parts[i].transform.position);
        return bounds.center;
    }
    /// <summary>
    /// Moves the group's direct children, not the group object itself.
    /// </summary>
    void MoveChildren(GameObject parent, Vector3 distance)
    {
        foreach (Transform child in parent.transform)
        {
            child.position += distance;
        }
    }
}
