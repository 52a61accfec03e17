/*
 * Declares a MonoBehaviour component whose Start and Update bodies are empty.
 */
using System;
using UnityEngine;
using RootMotion.FinalIK;
using Random = UnityEngine.Random;

    public class HandVR : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
        }
    }
