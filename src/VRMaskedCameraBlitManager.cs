/*
 * Fans blit settings out to a list of VRMaskedCameraBlit components: each write-only property
 * copies the assigned value to every entry in Components, in list order. The manager stores none
 * of these values itself. A component added to the list after a property was set keeps its own
 * value until that property is set again.
 */
using System.Collections.Generic;
using UnityEngine;


public class VRMaskedCameraBlitManager : MonoBehaviourSingleton<VRMaskedCameraBlitManager>
{
    /// <summary>
    /// When this list is empty, every setter below does nothing.
    /// </summary>
    public List<VRMaskedCameraBlit> Components = new List<VRMaskedCameraBlit>();


    public float Weight
    {
        set
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].Weight = value;
            }
        }
    }

    public float BubbleSize
    {
        set
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].BubbleSize = value;
            }
        }
    }


    public float BubblePower
    {
        set
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].BubblePower = value;
            }
        }
    }


    public Transform BubbleCenter
    {
        set
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].BubbleCenter = value;
            }
        }
    }

    public EvneTiaBody BodyToHide
    {
        set
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].BodyToHide = value;
            }
        }
    }

    public bool BubbleMode
    {
        set
        {
            for (int i = 0; i < Components.Count; i++)
            {
                Components[i].BubbleMode = value;
            }
        }
    }

}
