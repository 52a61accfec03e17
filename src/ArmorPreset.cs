/*
 * Named list of body parts with a linear membership test. CheckBodyPart is true if the part
 * appears anywhere in the list and false for an empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]public class ArmorPreset
{
    public String Name;
    public List<BodyMeshCutter.BodyPart> BodyParts = new List<BodyMeshCutter.BodyPart>();

    public bool CheckBodyPart(BodyMeshCutter.BodyPart bodyPart)
    {
        for (int i = 0; i < BodyParts.Count; i++)
        {
            var current = BodyParts[i];
            if (current == bodyPart)
            {return true;}
        }
        return false;
    }
}
