/*
 * Lets a hand grab environment objects it points at. While nothing is held, a coroutine line-casts
 * forward from _traceStart and grabs the VREnvGrabbable it hits when grip is pressed without the
 * trigger. Update releases the object on grip up and, for hinged objects, swings the object each
 * frame to follow the hand.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(VrHandController))]
public class VREnvManipulator : MonoBehaviour
{
    //Fields
    [SerializeField]
    private float _traceDistance = 1.0f;
    [SerializeField]
    private LayerMask _traceableLayers = ~0;

    private VREnvGrabbable _grabbedObject;
    private Vector3 _grabbedPoint;
    private Joint _joint;
    private Coroutine _grabRoutine;

    [SerializeField]
    private Transform _traceStart;
    // Methods

    private VrHandController _controller;

    private void Start()
    {
        _controller = GetComponent<VrHandController>();

        _grabRoutine = StartCoroutine(TraceRoutine());
    }

    private void Update()
    {
        UpdateJoint();
        var releaseInput = VrInputSystem.GetGripUp(_controller.Controller);
        if (releaseInput && _grabbedObject)
        {
            Release();
        }
    }

    private IEnumerator TraceRoutine()
    {
        while (true)
        {
            RaycastHit hit;
            if (!_grabbedObject && Physics.Linecast(_traceStart.position, _traceStart.position + _traceStart.forward * _traceDistance, out hit, _traceableLayers))
            {
                // Pressing grip and trigger in the same frame does not grab.
                var grabInput = VrInputSystem.GetGripDown(_controller.Controller) && !VrInputSystem.GetTriggerDown(_controller.Controller);
                if (hit.collider.GetComponentInParent<VREnvGrabbable>())
                {
                    if (grabInput)
                    {
                        GrabObject(hit.collider.GetComponentInParent<VREnvGrabbable>(), hit.point, hit.normal);

                    }
                }
            }
            yield return new WaitForSeconds(0.1f * Time.unscaledDeltaTime);
        }
    }

    private void UpdateJoint()
    {
        if (_grabbedObject && _grabbedObject.IsHinged)
        {
            // _grabbedPoint is the trace start minus the hit point at grab time, so the trace
            // start minus it is the hit point moved by however far the hand has travelled:
            // grabbing at (1, 1, 0) on an object at the origin and moving the hand 0.5 along z
            // gives (1, 0, 0.5) once y is zeroed.
            var dir = _traceStart.position - _grabbedPoint - _grabbedObject.transform.position;
            // Zeroing y keeps the rotation about the vertical axis.
            dir.y = 0;
            _grabbedObject.transform.right = dir;
        }
    }

    private void GrabObject(VREnvGrabbable obj, Vector3 position, Vector3 normal)
    {
        var pivot = new GameObject();

        UpdateJoint();

        _grabbedObject = obj;
        _grabbedPoint = _traceStart.position - position;
        Debug.DrawLine(_traceStart.position, position, Color.red, 1.0f);
    }

    private void Release()
    {
        _grabbedObject = null;
    }
}
