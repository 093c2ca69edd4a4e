/*
 * Holds a built part's type and its control settings.
 */
using UnityEngine;

public class PartController : MonoBehaviour
{
    public PartType partType;
    public Ship.Control[] Controls;
}
