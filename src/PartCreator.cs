/*
 * On Start, spawns its part type's planning prefab as its own child, at its position.
 */
using UnityEngine;

public class PartCreator : MonoBehaviour
{
    public PartType PartType;
    public bool infinite;
    public int partCount;

    void Start()
    {
        PartType.CreatePlanningPrefab(transform, transform.position, Quaternion.identity);
    }
}
