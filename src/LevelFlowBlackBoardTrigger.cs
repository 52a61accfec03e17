using System;
using UnityEngine;
using NodeCanvas.Framework;

public class LevelFlowBlackBoardTrigger : MonoBehaviour
{

    LevelFlowControl flow;
    public string VariableName = String.Empty;
    public bool Value = true;
    public LayerMask CollidableLayers;
    // Use this for initialization
    void Start()
    {
        flow = FindObjectOfType<LevelFlowControl>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider col)
    {
        // Fires only for colliders on a layer in CollidableLayers; the trigger is then destroyed
        // so it sets the blackboard value only once.
        if ((CollidableLayers.value & 1 << col.gameObject.layer) != 0) //only check this layer
        {
            Blackboard b = flow.GetComponent<Blackboard>();
            b.SetValue(VariableName, Value);
            Destroy(this.gameObject);
        }
    }
}
