using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DogChainFlowControl : MonoBehaviour
{
    private bool chainBroken=false;
    private List<SculptureDisappearEffect> figures;

    /// <summary>
    /// Set to true to break the chain
    /// </summary>
    public bool ChainBroken
    {
        get
        {
            return chainBroken;
        }
        set
        {
            chainBroken = value;
        }
    }

    /// <summary>
    /// Makes all the statues disappear
    /// </summary>
    public void DisappearAllFigures(float effectTime= 0.5f,float offset = 0)
    {
        // Statues are collected once on first use; ones created later are not included.
        if (figures == null)
            figures = FindObjectsOfType<SculptureDisappearEffect>().ToList();

        foreach (var f in figures)
        {
            // Each statue starts at a random delay in [0, offset); with the default offset of 0
            // they all start together.
            f.Play(effectTime, UnityEngine.Random.Range(0,offset));
        }
    }
}
