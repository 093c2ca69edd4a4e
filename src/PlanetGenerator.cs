using UnityEngine;

public class PlanetGenerator : MonoBehaviour
{
    // In hundredths of a unit
    public int radius;
}
