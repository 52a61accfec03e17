/*
 * Caches each listed renderer's material the first time the object is enabled, and restores those
 * materials on every later enable. MassChangeMaterialTo swaps every renderer to one material until
 * the next enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleMaterialChanger : MonoBehaviour {

    public List<Renderer> rendererList;

    private List<Material> originalMaterials;
    bool inited;

    void Start () {

    }

    void OnEnable () {
        if(!inited)
        {
            inited = true;
        originalMaterials = new List<Material>();
            for(int i=0;i<rendererList.Count;i++)
            {
                originalMaterials.Add(rendererList[i].GetComponent<Renderer>().material);
            }
        }
        else
        {
            // Restoring goes by index, so rendererList must keep the order and count it had at the
            // first enable.
            for(int i=0;i<rendererList.Count;i++)
            {
                rendererList[i].GetComponent<Renderer>().material = originalMaterials[i];
            }
        }
    }

    public void MassChangeMaterialTo(Material m)
    {
        for(int i=0;i<rendererList.Count;i++)
        {
            rendererList[i].GetComponent<Renderer>().material = m;
        }
    }

    void Update()
    {

    }
}
