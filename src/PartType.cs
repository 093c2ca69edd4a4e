/*
 * An asset describing one kind of ship part: the directions it connects on, its controls, and
 * prefabs for the built ship and for planning. CreatePlanningPrefab spawns the planning prefab and
 * gives its PlaceOnGrid this type, so that prefab must carry one.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Part Type", menuName = "Ships/Part Type")]
public class PartType : ScriptableObject
{
    public enum Direction { N, E, S, W }

    public List<Direction> ConnectableDirections;
    public Control[] Controls;
    public GameObject GeneratorPrefab;
    public GameObject PlanningPrefab;

    [System.Serializable]
    public class Control
    {
        public string[] Names;
        public Object Controller;
    }

    public void CreatePlanningPrefab(Transform parent, Vector2 position, Quaternion rotation)
    {
        GameObject part = Instantiate(PlanningPrefab, position, rotation, parent);
        part.GetComponent<PlaceOnGrid>().PartType = this;
    }
}
