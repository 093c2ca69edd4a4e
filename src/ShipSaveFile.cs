/// <summary>
/// Serialisable save record for a ship, written and read as JSON by ShipSaving. Each part stores
/// its type by name, an integer grid cell, a rotation in degrees and its key bindings.
/// </summary>
[System.Serializable]
public class ShipSaveFile
{
    public string Name;
    public Part[] Parts;

    [System.Serializable]
    public class Part
    {
        public string PartTypeName;
        public int x;
        public int y;
        public int Rotation;
        public Ship.Control[] Controls;

        public Part(string newPartTypeName, int newX, int newY, int newRotation, Ship.Control[] newControls)
        {
            PartTypeName = newPartTypeName;
            x = newX;
            y = newY;
            Rotation = newRotation;
            Controls = newControls;
        }
    }
}
