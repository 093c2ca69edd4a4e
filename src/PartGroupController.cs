/*
 * On Start, turns its part list into GameObjects and checks whether one of them is a centre listed
 * by the parent's ShipGenerator, so PartGroup must be filled first. If one is, the group is the
 * main ship, and ShipCentre holds the middle of the box around all its parts as an offset from
 * that centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartGroupController : MonoBehaviour
{
    public int Number;
    public List<ShipGenerator.Part> PartGroup;
    public List<GameObject> GOPartGroup;
    public bool IsMainShip;
    public GameObject Centre;
    public Vector3 ShipCentre;

    void Start()
    {
        GOPartGroup = new List<GameObject>();
        foreach (ShipGenerator.Part part in PartGroup)
            GOPartGroup.Add(part.part);
        Centre = transform.parent.GetComponent<ShipGenerator>().Centres.Find(centre => GOPartGroup.Contains(centre));
        IsMainShip = Centre != null;
        if (IsMainShip)
        {
            Bounds bounds = new Bounds(Centre.transform.position, Vector2.zero);
            foreach (GameObject part in GOPartGroup)
                bounds.Encapsulate(part.transform.position);
            ShipCentre = bounds.center - Centre.transform.position;
        }
    }
}
