/*
 * Each frame it compares the enemy controller count with the count from last frame. When the count
 * drops, it briefly shows the remaining total, spawners included.
 */
using UnityEngine;

public class EnemyCountDowner : MonoBehaviour
{

    int EnemiesLastFrame;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        int currentEnemyCount =  EvneTiaManager.CURRENT.controllers.Count;
        if(currentEnemyCount < this.EnemiesLastFrame)
        {
            string s = EvneTiaManager.CURRENT.GetEnemyCountWithSpawners() + "";
            TextManager.DisplayQuick(s,0.4f);
            
        }


        EnemiesLastFrame = currentEnemyCount;
    }
}
