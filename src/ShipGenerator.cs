/*
 * Builds the playable ship from the saved ship file. It loads the file through ShipSaving, looks
 * up each part type in Resources, instantiates the parts under this object, binds their controls
 * and links touching parts into physics groups. Parts are indexed in a flat array sized to the
 * bounding box of their cells, with Offset shifting the lowest cell to zero and rows stored top
 * first. Each group is a new PartGroupController object: parts joined through compatible faces are
 * reparented under it and held together by FixedJoint2D components. Pgcs and Centres are filled in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipGenerator : MonoBehaviour
{
    /// <summary>
    /// Stays null when the save has no parts, because groups are built only inside the non-empty
    /// branch.
    /// </summary>
    public List<PartGroupController> Pgcs { get; set; }
    /// <summary>
    /// Every instantiated part whose type is named Cockpit.
    /// </summary>
    public List<GameObject> Centres { get; set; }
    Ship Ship;
    /// <summary>
    /// Flat grid of parts in array coordinates; empty cells stay null.
    /// </summary>
    Part[] Parts;
    Vector2 Position, Offset, Size;
    Part arrayPart;
    int partGroupNumber;

    void Awake()
    {
        ShipSaving.LoadShipSaveFile();
        Ship = ScriptableObject.CreateInstance<Ship>();
        Ship.Parts = new Ship.Part[ShipSaving.LoadedShipSaveFile.Parts.Length];
        for (int i = 0; i < ShipSaving.LoadedShipSaveFile.Parts.Length; i++)
        {
            ShipSaveFile.Part part = ShipSaving.LoadedShipSaveFile.Parts[i];
            // Part types are looked up by asset name under the Part Types resource folder.
            Ship.Parts[i] = new Ship.Part(Resources.Load<PartType>("Part Types/" + part.PartTypeName), new Vector2(part.x, part.y), part.Rotation, part.Controls);
        }

        if (Ship.Parts.Length != 0)
        {
            int[] x = new int[Ship.Parts.Length];
            int[] y = new int[Ship.Parts.Length];
            for (int i = 0; i < Ship.Parts.Length; i++)
            {
                x[i] = (int)Ship.Parts[i].Position.x;
                y[i] = (int)Ship.Parts[i].Position.y;
            }
            // Example: cells with x from -2 to 3 give Offset.x = 2 and Size.x = 3 + 2 + 1 = 6.
            Offset = new Vector2(-Mathf.Min(x), -Mathf.Min(y));
            Size = new Vector2(Mathf.Max(x) + Offset.x + 1, Mathf.Max(y) + Offset.y + 1);
            Parts = new Part[(int)(Size.x * Size.y)];
            // The generator's starting position becomes the ship's placement offset and the
            // generator moves to the origin, so each part's world position is cell × 0.16 +
            // Position.
            Position = transform.position;
            transform.position = new Vector2(0, 0);

            Centres = new List<GameObject>();
            for (int i = 0; i < Ship.Parts.Length; i++)
            {
                // The negated angle turns the part clockwise by its saved degrees.
                GameObject part = Instantiate(Ship.Parts[i].PartType.GeneratorPrefab, Ship.Parts[i].Position * 0.16f + Position, Quaternion.Euler(new Vector3(0, 0, -Ship.Parts[i].Rotation)), transform);
                if (Ship.Parts[i].PartType.name == "Cockpit")
                    Centres.Add(part);

                // Rows are flipped so the highest y lands in row 0. With Size (6, 4) and Offset
                // (2, 1), cell (1, -1) maps to (4 - 0 - 1) × 6 + 3 = 21. When two saved parts
                // share a cell, both are instantiated but only the first is kept in the array.
                int arrayPos = GetArrayPosition(Ship.Parts[i].Position, Size, Offset);
                if (Parts[arrayPos] == null)
                    Parts[arrayPos] = new Part(part, Ship.Parts[i].PartType, Ship.Parts[i].Rotation, Ship.Parts[i].Position);
                // Only parts that have a PartController component and saved bindings get controls.
                if (part.GetComponent<PartController>() && Ship.Parts[i].Controls.Length != 0)
                {
                    PartController pc = part.GetComponent<PartController>();
                    pc.partType = Ship.Parts[i].PartType;
                    List<string> controls = new List<string>();
                    // Collects names only from control groups whose Controller name equals this
                    // component's type name, so each controller gets its own subset.
                    for (int j = 0; j < pc.partType.Controls.Length; j++)
                    {
                        if (pc.partType.Controls[j].Controller.name == pc.GetType().ToString())
                            for (int l = 0; l < pc.partType.Controls[j].Names.Length; l++)
                                controls.Add(pc.partType.Controls[j].Names[l]);
                    }
                    pc.Controls = new Ship.Control[controls.Count];
                    for (int j = 0; j < pc.Controls.Length; j++)
                    {
                        pc.Controls[j] = new Ship.Control(controls[j], KeyCode.None);
                        // Saved keys are matched by name; a name with no saved binding stays
                        // KeyCode.None.
                        for (int k = 0; k < Ship.Parts[i].Controls.Length; k++)
                        {
                            if (Ship.Parts[i].Controls[k].Name == controls[j])
                                pc.Controls[j].Key = Ship.Parts[i].Controls[k].Key;
                        }
                    }
                }
            }

            Pgcs = new List<PartGroupController>();
            partGroupNumber = 0;
            // Scans the array row by row from row 0 and starts a new group at each part not yet
            // visited; parts reached through MakePartGroup are marked visited and so are skipped.
            for (int j = 0; j < Size.y; j++)
            {
                for (int i = 0; i < Size.x; i++)
                {
                    arrayPart = Parts[GetArrayPosition(new Vector2(i, j), Size)];
                    if (arrayPart != null && !arrayPart.visited)
                    {
                        arrayPart.visited = true;
                        PartGroupController Pgc = new GameObject("Part Group " + partGroupNumber, typeof(PartGroupController)).GetComponent<PartGroupController>();
                        Pgc.transform.parent = transform;
                        Pgcs.Add(Pgc);
                        Pgc.Number = partGroupNumber;
                        Pgc.PartGroup = new List<Part>();
                        partGroupNumber++;

                        Pgc.PartGroup.Add(arrayPart);
                        arrayPart.part.transform.parent = Pgc.transform;
                        arrayPart.visited = true;
                        // From a group's first part, only the neighbours at j + 1 and i + 1 are
                        // tried here; MakePartGroup then explores all four sides of each joined
                        // part. Both faces must be connectable in their part types' unrotated
                        // frames.
                        if (j + 1 < Size.y)
                        {
                            Part arrayPartNeighbour = Parts[GetArrayPosition(new Vector2(i, j + 1), Size)];
                            if (arrayPartNeighbour != null && arrayPart.partType.ConnectableDirections.Contains(Rotated(PartType.Direction.N, arrayPart.rot)) && arrayPartNeighbour.partType.ConnectableDirections.Contains(Rotated(PartType.Direction.S, arrayPartNeighbour.rot)))
                            {
                                CreateFixedJoint2D(arrayPart, arrayPartNeighbour, PartType.Direction.N);
                                MakePartGroup(Parts, Pgc, arrayPartNeighbour);
                            }
                        }
                        if (i + 1 < Size.x)
                        {
                            Part arrayPartNeighbour = Parts[GetArrayPosition(new Vector2(i + 1, j), Size)];
                            if (arrayPartNeighbour != null && !arrayPartNeighbour.visited && arrayPart.partType.ConnectableDirections.Contains(Rotated(PartType.Direction.E, arrayPart.rot)) && arrayPartNeighbour.partType.ConnectableDirections.Contains(Rotated(PartType.Direction.W, arrayPartNeighbour.rot)))
                            {
                                CreateFixedJoint2D(arrayPart, arrayPartNeighbour, PartType.Direction.E);
                                MakePartGroup(Parts, Pgc, arrayPartNeighbour);
                            }
                        }
                    }
                }
            }
        }
        else
            Debug.Log("Ship Generation Failed!");
    }

    /// <summary>
    /// Recursive flood fill. It adds the part to the group, then for each direction value from 0 to
    /// 3 joins an unvisited, compatible neighbour and recurses into it. A neighbour already in this
    /// group gets a joint only when neither part has a joint to the other, which closes loops
    /// without doubling joints. Visited parts in other groups are left alone.
    /// </summary>
    void MakePartGroup(Part[] Parts, PartGroupController pgc, Part arrayPart)
    {
        pgc.PartGroup.Add(arrayPart);
        arrayPart.part.transform.parent = pgc.transform;
        arrayPart.visited = true;
        for (int i = 0; i < 4; i++)
        {
            PartType.Direction direction = (PartType.Direction)i;
            // Neighbours are looked up in array coordinates, so the saved position is shifted by
            // Offset.
            Vector2 neighbourPos = GetVector(direction) + ArrayPosOf(arrayPart);
            if (neighbourPos.x < Size.x && neighbourPos.x >= 0 && neighbourPos.y < Size.y && neighbourPos.y >= 0)
            {
                Part arrayPartNeighbour = Parts[GetArrayPosition(neighbourPos, Size)];
                if (arrayPartNeighbour != null)
                {
                    if (!arrayPartNeighbour.visited || arrayPart.part.transform.parent == arrayPartNeighbour.part.transform.parent)
                    {
                        if (arrayPart.part.transform.parent != arrayPartNeighbour.part.transform.parent)
                        {
                            if (arrayPart.partType.ConnectableDirections.Contains(Rotated(direction, arrayPart.rot)) && arrayPartNeighbour.partType.ConnectableDirections.Contains(Rotated(Opposite(direction), arrayPartNeighbour.rot)))
                            {
                                CreateFixedJoint2D(arrayPart, arrayPartNeighbour, direction);
                                MakePartGroup(Parts, pgc, arrayPartNeighbour);
                                continue;
                            }
                        }
                        else
                        {
                            bool jointAlreadyExists = false;
                            FixedJoint2D[] joints = arrayPart.part.GetComponents<FixedJoint2D>();
                            foreach (FixedJoint2D joint in joints)
                            {
                                if (joint.connectedBody == arrayPartNeighbour.part.GetComponent<Rigidbody2D>())
                                {
                                    jointAlreadyExists = true;
                                    break;
                                }
                            }
                            foreach (FixedJoint2D joint in arrayPartNeighbour.part.GetComponents<FixedJoint2D>())
                                if (joint.connectedBody == arrayPart.part.GetComponent<Rigidbody2D>())
                                    jointAlreadyExists = true;
                            if (!jointAlreadyExists)
                            {
                                if (arrayPart.partType.ConnectableDirections.Contains(Rotated(direction, arrayPart.rot)) && arrayPartNeighbour.partType.ConnectableDirections.Contains(Rotated(Opposite(direction), arrayPartNeighbour.rot)))
                                {
                                    CreateFixedJoint2D(arrayPart, arrayPartNeighbour, direction);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The joint is added to the first part. Its anchor is one cell along the face direction in
    /// that part's local frame, which is why the direction is rotated. connectedAnchor is the
    /// neighbour's centre, so both anchors meet at the neighbour's position. Automatic anchor setup
    /// is turned off so that the zero is kept.
    /// </summary>
    void CreateFixedJoint2D(Part arrayPart, Part arrayPartNeighbour, PartType.Direction dir)
    {
        FixedJoint2D joint = arrayPart.part.AddComponent<FixedJoint2D>();
        joint.autoConfigureConnectedAnchor = false;
        joint.dampingRatio = 1;
        joint.connectedBody = arrayPartNeighbour.part.GetComponent<Rigidbody2D>();
        joint.anchor = GetVector(Rotated(dir, arrayPart.rot)) * 0.16f;
        joint.connectedAnchor = Vector2.zero;
    }

    /// <summary>
    /// Array entry for one instantiated part; visited records that it has been assigned to a group.
    /// </summary>
    public class Part
    {
        public GameObject part;
        public PartType partType;
        public int rot;
        public Vector2 pos;
        public bool visited;

        public Part(GameObject newpart, PartType newpartType, int newrot, Vector2 newpos)
        {
            part = newpart;
            partType = newpartType;
            rot = newrot;
            pos = newpos;
        }
    }

    public Vector2 ArrayPosOf(Part part)
    {
        return part.pos + Offset;
    }
    /// <summary>
    /// Assumes the four directions are numbered 0 to 3 with opposites two apart, so 0 pairs with 2
    /// and 1 with 3.
    /// </summary>
    public PartType.Direction Opposite(PartType.Direction dir)
    {
        if ((int)dir < 2)
            return (PartType.Direction)((int)dir + 2);
        else
            return (PartType.Direction)((int)dir - 2);
    }
    /// <summary>
    /// Steps the direction back one value for each whole 90 degrees of rotation and wraps below
    /// zero by adding 4. For example, direction 0 with rot 90 gives -1, which wraps to 3. Used to
    /// check a grid-side face against the part type's unrotated ConnectableDirections.
    /// </summary>
    public PartType.Direction Rotated(PartType.Direction dir, int rot)
    {
        int difference = (int)dir - (rot / 90);
        for (; difference < 0; difference += 4)
        { }
        return (PartType.Direction)difference;
    }
    /// <summary>
    /// Unit step in grid space for a direction; any other value gives zero.
    /// </summary>
    public Vector2 GetVector(PartType.Direction dir)
    {
        if(dir == PartType.Direction.N)
            return Vector2.up;
        else if(dir == PartType.Direction.S)
            return Vector2.down;
        else if(dir == PartType.Direction.E)
            return Vector2.right;
        else if(dir == PartType.Direction.W)
            return Vector2.left;
        else
            return Vector2.zero;
    }

    /// <summary>
    /// Converts a saved cell to a flat index by first shifting it by offset.
    /// </summary>
    public int GetArrayPosition(Vector2 pos, Vector2 size, Vector2 offset)
    {
        return (int)(((size.y - (pos.y + offset.y) - 1) * size.x) + (pos.x + offset.x));
    }
    /// <summary>
    /// Same row-flipped index for coordinates already shifted by Offset.
    /// </summary>
    public int GetArrayPosition(Vector2 pos, Vector2 size)
    {
        return (int)(((size.y - pos.y - 1) * size.x) + pos.x);
    }
}
