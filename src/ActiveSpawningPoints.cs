/*
 * Keeps only chosen spawn points on. It finds the Points child of the scene object named Spawner.
 * Whenever ActivatePointsOnList runs, it switches every child off, then back on only if the
 * child's name matches an entry in ActiveSpawnerPointsList.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActiveSpawningPoints : MonoBehaviour {

	public List<GameObject> ActiveSpawnerPointsList;
	public bool isStart;

	private Transform Spawner;
	private Transform _points;
	void Awake () {
		Spawner = GameObject.Find("Spawner").transform;
		_points = Spawner.FindChild("Points");
		if (isStart)
		{
			DeactivateAllPoints();
			ActivatePointsOnList();
		}
	}
	void Start () {
	}
	void Update () {
	}
	private void DeactivateAllPoints()
	{
	    for (int i = 0; i < _points.childCount; i++)
        {
            _points.GetChild(i).gameObject.SetActive(false);
        }
	}
	public void ActivatePointsOnList()
	{
		DeactivateAllPoints();
		for (int i = 0; i < _points.childCount; i++)
	    {
		    for (int j = 0; j < ActiveSpawnerPointsList.Count; j++)
		    {
				// Matching is by name alone, so one list entry turns on every child with that
				// name.
				if (_points.GetChild(i).gameObject.name == ActiveSpawnerPointsList[j].name)
			    {
					_points.GetChild(i).gameObject.SetActive(true);
				}
		    }
	    }
    }
}
