/*
 * Lets the player drag a ship part with the mouse in the ship builder, snap it into a cell of the
 * shared grid, swap it with a part already there, or send it back to where it was picked up. Each
 * instance polls the mouse in Update, so every part tests the same click against its own 0.16-unit
 * square. The grid's contents are kept in the static GridGenerator.GridArray list and the current
 * selection in GridGenerator.selectedPart. After changing either, the code calls
 * UpdateConfiguration or ResetConfiguration on PartConfigurer so the configurer panel follows. A
 * part counts as placed once it is parented under the GridGenerator object; before that, its
 * parent is expected to carry a PartCreator that can spawn a copy in its place.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceOnGrid : MonoBehaviour
{
    /// <summary>
    /// Shared configurer, taken from PartConfigurer.pc in Start. Its sprite size (pcSr) marks the
    /// panel area where a click does not deselect this part.
    /// </summary>
    PartConfigurer pc;
    SpriteRenderer pcSr;
    Camera cam;
    /// <summary>
    /// dragOffset keeps the grab point under the cursor while dragging. oldPos is the world
    /// position at pick-up, used to snap back after a rejected drop and as the spawn point for a
    /// replacement part.
    /// </summary>
    Vector2 dragOffset, oldPos;
    /// <summary>
    /// oldPart is the grid entry captured at pick-up; in a swap, its cell receives the other part.
    /// partToReplace is the entry found in the drop cell.
    /// </summary>
    GridGenerator.GridGameObject oldPart, partToReplace;
    /// <summary>
    /// Used only in Start, to count and collect the flattened control names.
    /// </summary>
    int controlNumber;
    List<string> names;

    /// <summary>
    /// True from a mouse press on this part until the release; while it is set, Update moves the
    /// part with the cursor.
    /// </summary>
    bool moving;
    public bool Moving
    {
        get => moving;
        set => moving = value;
    }
    /// <summary>
    /// Set in Start from the parent and set again on the first successful drop. Only placed parts
    /// become the selection on click and can swap with others.
    /// </summary>
    bool placed;
    public bool Placed
    {
        get => placed;
        set => placed = value;
    }
    PartType partType;
    public PartType PartType
    {
        get => partType;
        set => partType = value;
    }
    Vector2 position;
    public Vector2 Position
    {
        get => position;
        set => position = value;
    }
    /// <summary>
    /// Copied into every grid entry built by ThisPart, and read by SaveButton when saving.
    /// </summary>
    int rotation;
    public int Rotation
    {
        get => rotation;
        set => rotation = value;
    }
    /// <summary>
    /// Key bindings for this part. Start builds them with every name unbound, unless some were
    /// already assigned.
    /// </summary>
    Ship.Control[] controls;
    public Ship.Control[] Controls
    {
        get => controls;
        set => controls = value;
    }
    /// <summary>
    /// Maps the current world position to a grid cell and returns a fresh grid entry for it, also
    /// storing the cell in Position. Cells are 0.16 units wide and the grid is centred on its
    /// transform, so the origin is its lower-left corner. For example, a 10-wide grid at x = 0 has
    /// origin x = -0.8, and a part at x = -0.72 gives (-0.72 + 0.8 - 0.08) / 0.16 = 0, which is
    /// column 0.
    /// </summary>
    GridGenerator.GridGameObject ThisPart
    {
        get
        {
            Vector2 pos = GridGenerator.Grid.transform.position - new Vector3(GridGenerator.Grid.width * 0.5f * 0.16f, GridGenerator.Grid.height * 0.5f * 0.16f);
            Position = new Vector2(Mathf.Round((transform.position.x - pos.x - 0.5f * 0.16f) / 0.16f), Mathf.Round((transform.position.y - pos.y - 0.5f * 0.16f) / 0.16f));
            return new GridGenerator.GridGameObject(this, PartType, (int)Position.x, (int)Position.y, Rotation, Controls);
        }
    }

    void Start()
    {
        // A parent is required. Being a child of the grid object is what marks a part as already
        // placed.
        if (transform.parent.GetComponent<GridGenerator>())
            Placed = true;
        else
            Placed = false;
        pc = PartConfigurer.pc;
        pcSr = pc.GetComponent<SpriteRenderer>();
        cam = Camera.main;
        Moving = false;
        // Bindings are built only when the part type defines controls and none were assigned, so
        // preset controls are kept.
        if (PartType.Controls.Length > 0 && Controls == null)
        {
            controlNumber = 0;
            names = new List<string>();
            // Flattens the names of every control group in order; controlNumber ends up equal to
            // names.Count.
            for (int i = 0; i < PartType.Controls.Length; i++)
            {
                for (int j = 0; j < PartType.Controls[i].Names.Length; j++)
                {
                    controlNumber++;
                    names.Add(PartType.Controls[i].Names[j]);
                }
            }
            Controls = new Ship.Control[controlNumber];
            for (int i = 0; i < controlNumber; i++)
            {
                // KeyCode.None leaves each control unbound until the player assigns a key.
                Controls[i] = new Ship.Control(names[i], KeyCode.None);
            }
        }
    }
    void Update()
    {
        // Code for selecting a part for inspection and making it draggable while on the grid
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 mousePos = new Vector2(cam.ScreenToWorldPoint(Input.mousePosition).x, cam.ScreenToWorldPoint(Input.mousePosition).y);
            // Hit test against a 0.16 square centred on the part, the size of one grid cell.
            if (mousePos.x > transform.position.x - 0.5 * 0.16 && mousePos.x < transform.position.x + 0.5 * 0.16 && mousePos.y > transform.position.y - 0.5 * 0.16 && mousePos.y < transform.position.y + 0.5 * 0.16)
            {
                dragOffset = new Vector2(transform.position.x, transform.position.y) - mousePos;
                if (Placed)
                {
                    // Only parts already on the grid become the selection; a part picked up from
                    // outside the grid is just dragged.
                    GridGenerator.selectedPart = ThisPart;
                    pc.UpdateConfiguration();
                }
                // Draws the dragged part on the Overlay layer; a drop into a grid cell puts it
                // back on the Ship layer.
                GetComponent<SpriteRenderer>().sortingLayerName = "Overlay";
                Moving = true;
                oldPos = transform.position;
                // Snapshot taken before the drag moves the part. The swap branch sends the other
                // part into this entry's cell.
                oldPart = ThisPart;
            }
            else
            {
                Vector2 pcSize = new Vector2(pcSr.size.x / 2, pcSr.size.y / 2);
                // A click inside the configurer's sprite does not deselect, so the panel can be
                // used while this part is selected.
                if (!(mousePos.x > pc.transform.position.x - pcSize.x && mousePos.x < pc.transform.position.x + pcSize.x && mousePos.y > pc.transform.position.y - pcSize.y && mousePos.y < pc.transform.position.y + pcSize.y))
                {
                    // Every part sees the same click, so only the part that is currently selected
                    // clears the selection.
                    if (GridGenerator.selectedPart != null && GridGenerator.selectedPart.part == this)
                    {
                        GridGenerator.selectedPart = null;
                        pc.ResetConfiguration();
                    }
                }
            }
        }
        // Code for trying to place in an empty grid
        if (Input.GetMouseButtonUp(0) && Moving)
        {
            // Cleared first, so the drag step at the end of Update does not pull the part off the
            // cell it has just snapped to.
            Moving = false;
            Vector2 gridPos = GridGenerator.Grid.transform.position - new Vector3(GridGenerator.Grid.width * 0.5f * 0.16f, GridGenerator.Grid.height * 0.5f * 0.16f);
            // The grid covers width × 0.16 by height × 0.16 units from its lower-left corner; a
            // drop outside it snaps back to oldPos.
            if (transform.position.x > gridPos.x && transform.position.x < GridGenerator.Grid.width * 0.16 + gridPos.x && transform.position.y > gridPos.y && transform.position.y < GridGenerator.Grid.height * 0.16 + gridPos.y)
            {
                // Looks for the cell that contains the part's centre, using strict bounds on both
                // sides.
                for (int i = 0; i < GridGenerator.Grid.width; i++)
                {
                    if (transform.position.x > i * 0.16 + gridPos.x && transform.position.x < (i + 1) * 0.16 + gridPos.x)
                    {
                        for (int j = 0; j < GridGenerator.Grid.height; j++)
                        {
                            if (transform.position.y > j * 0.16 + gridPos.y && transform.position.y < (j + 1) * 0.16 + gridPos.y)
                            {
                                GetComponent<SpriteRenderer>().sortingLayerName = "Ship";
                                bool positionOccupied = false;
                                // The part's own entry also matches when it is dropped on its
                                // starting cell, so that case counts as occupied. If more than one
                                // entry matches, the last one becomes partToReplace.
                                foreach (GridGenerator.GridGameObject gameObjectInGrid in GridGenerator.GridArray)
                                {
                                    if (gameObjectInGrid.x == i && gameObjectInGrid.y == j)
                                    {
                                        positionOccupied = true;
                                        partToReplace = gameObjectInGrid;
                                    }
                                }
                                if (!positionOccupied)
                                {
                                    // Snaps the part to the centre of cell (i, j).
                                    transform.position = new Vector2(i * 0.16f + (0.5f * 0.16f), j * 0.16f + (0.5f * 0.16f)) + gridPos;
                                    GridGenerator.selectedPart = ThisPart;
                                    pc.UpdateConfiguration();

                                    // GridArray is copied and rebuilt rather than edited while it
                                    // is being enumerated. The rebuild drops this part's old
                                    // entry, so the part appears only once, at its new cell.
                                    List<GridGenerator.GridGameObject> oldGridArray = new List<GridGenerator.GridGameObject>();
                                    foreach (GridGenerator.GridGameObject gridGameObject in GridGenerator.GridArray)
                                        oldGridArray.Add(gridGameObject);
                                    GridGenerator.GridArray = new List<GridGenerator.GridGameObject>();
                                    foreach (GridGenerator.GridGameObject gridGameObject in oldGridArray)
                                    {
                                        if (gridGameObject.part != this)
                                            GridGenerator.GridArray.Add(gridGameObject);
                                    }
                                    GridGenerator.GridArray.Add(ThisPart);

                                    // First drop of a part taken from outside the grid. The
                                    // parent's PartCreator leaves a new copy at the pick-up point
                                    // if it is infinite or still has stock (partCount is then
                                    // decremented). The part is then reparented under the grid,
                                    // which is how Start recognises placed parts.
                                    if (!Placed)
                                    {
                                        Placed = true;
                                        PartCreator pcr = transform.parent.GetComponent<PartCreator>();
                                        if (pcr.infinite)
                                            PartType.CreatePlanningPrefab(transform.parent, oldPos, Quaternion.identity);
                                        else if (pcr.partCount > 0)
                                        {
                                            PartType.CreatePlanningPrefab(transform.parent, oldPos, Quaternion.identity);
                                            pcr.partCount--;
                                        }
                                        transform.parent = GridGenerator.Grid.transform;
                                    }
                                }
                                else
                                {
                                    // A swap needs the dragged part to be placed and the target
                                    // cell to differ from its start cell. An unplaced part dropped
                                    // on an occupied cell, or a part dropped back on its own cell,
                                    // returns to oldPos.
                                    if (Placed && (i != oldPart.x || j != oldPart.y))
                                    {
                                        List<GridGenerator.GridGameObject> oldGridArray = new List<GridGenerator.GridGameObject>();
                                        foreach (GridGenerator.GridGameObject gridGameObject in GridGenerator.GridArray)
                                            oldGridArray.Add(gridGameObject);
                                        GridGenerator.GridArray = new List<GridGenerator.GridGameObject>();
                                        foreach (GridGenerator.GridGameObject gridGameObject in oldGridArray)
                                        {
                                            // Both entries are removed and then added again with
                                            // their new cells; the displaced part moves to
                                            // oldPart's cell and keeps its rotation and controls.
                                            if (gridGameObject.part != this && gridGameObject.part != partToReplace.part)
                                                GridGenerator.GridArray.Add(gridGameObject);
                                        }
                                        transform.position = new Vector2(i * 0.16f + (0.5f * 0.16f), j * 0.16f + (0.5f * 0.16f)) + gridPos;
                                        partToReplace.part.transform.position = new Vector2(oldPart.x * 0.16f + (0.5f * 0.16f), oldPart.y * 0.16f + (0.5f * 0.16f)) + gridPos;
                                        GridGenerator.GridArray.Add(ThisPart);
                                        GridGenerator.GridArray.Add(new GridGenerator.GridGameObject(partToReplace.part, partToReplace.partType, oldPart.x, oldPart.y, partToReplace.Rotation, partToReplace.Controls));
                                    }
                                    else
                                        transform.position = oldPos;
                                }
                            }
                        }
                    }
                }
            }
            else
                transform.position = oldPos;
        }
        // Code for dragging
        if (Moving)
            transform.position = new Vector2(cam.ScreenToWorldPoint(Input.mousePosition).x, cam.ScreenToWorldPoint(Input.mousePosition).y) + dragOffset;
    }
}
