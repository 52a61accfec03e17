using UnityEngine;

//to use this script, make sure that the parent is the object whose pointing makes the text appear, not in front of, but below and a little in front of the character
//this way the initial x and y values can remain at zero
public class TextScaler : MonoBehaviour
{

    TextMesh text;

    float currentRatio;
    float destinationRatio;

    float baseScale = 0.02f;
    float baseFontSize = 500;//doesnt do anything actually, might want it for future changes though. basically the default font size in unitys text mesh is 13, but that looks way too small
    float baseDistance = 1.5f;

	void Start ()
    {
        text = GetComponent<TextMesh>();
	}
	
	void Update ()
    {
        Vector3 p2 = transform.parent.position + transform.forward;

        Vector3 dir = transform.forward;

        RaycastHit hit;
        // A miss keeps the last target; before the first hit it is 0, so the label has zero scale.
        if (Physics.SphereCast(p2, 0.5f, dir, out hit, 450))
        {

            // Stops 2 units short of the hit, never under 0.5; a hit 5 units away gives ratio 2.
            float distance = Mathf.Max(Vector3.Distance(hit.point, transform.parent.position) - 2, 0.5f);

            destinationRatio = distance / baseDistance;

        }

        currentRatio += (destinationRatio - currentRatio) / 10;

        transform.localPosition = new Vector3(0, 0, currentRatio * baseDistance);
        transform.localScale = Vector3.one * baseScale * currentRatio;

    }
}
