/*
 * On start, moves each direct child to world height zero while keeping its X and Z.
 */
using UnityEngine;

public class resetShaters : MonoBehaviour {

    Vector3 temp;
	// Use this for initialization
	void Start () {
        foreach (Transform shaterTransform in this.transform)
        {
            temp = shaterTransform.transform.position;
            temp.y = 0;
            shaterTransform.transform.position = temp;
        }

	}
	
}
