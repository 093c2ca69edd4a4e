/*
 * Asset type that describes a ship as a list of parts, each with its part type, grid position,
 * rotation in degrees and key bindings. ShipGenerator fills one at runtime from the loaded save
 * file. Control pairs a control name with its KeyCode.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Ship", menuName = "Ships/Ship")]
public class Ship : ScriptableObject
{
    public Part[] Parts;

    [System.Serializable]
    public class Part
    {
        public PartType PartType;
        public Vector2 Position;
        public int Rotation;
        public Control[] Controls;

        public Part(PartType newPartType, Vector2 newPosition, int newRotation, Control[] newControls)
        {
            PartType = newPartType;
            Position = newPosition;
            Rotation = newRotation;
            Controls = newControls;
        }
    }
    [System.Serializable]
    public class Control
    {
        public string Name;
        public KeyCode Key;

        public Control(string newName, KeyCode newKey)
        {
            Name = newName;
            Key = newKey;
        }
    }
}
