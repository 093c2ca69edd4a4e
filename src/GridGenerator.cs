/*
 * Keeps the building grid's shared state in static fields that any script can read. Each Awake
 * publishes this instance as Grid, starts an empty GridArray and clears the selection, so readers
 * must run after it. GridGameObject records one placed part: its type, cell, rotation and
 * controls.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridGenerator : MonoBehaviour
{
    public int width, height;

    public static GridGenerator Grid;
    public static List<GridGameObject> GridArray;
    public static GridGameObject selectedPart;

    void Awake()
    {
        Grid = this;
        GridArray = new List<GridGameObject>();
        selectedPart = null;
    }

    public class GridGameObject
    {
        public PlaceOnGrid part;
        public PartType partType;
        public int x;
        public int y;
        public int Rotation;
        public Ship.Control[] Controls;

        public GridGameObject(PlaceOnGrid newPart, PartType newPartType, int newX, int newY, int newRotation, Ship.Control[] newControls)
        {
            part = newPart;
            partType = newPartType;
            x = newX;
            y = newY;
            Rotation = newRotation;
            Controls = newControls;
        }
    }
}
