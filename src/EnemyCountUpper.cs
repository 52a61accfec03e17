/*
 * Counts the frames in which the enemy controller count dropped and shows that tally. A drop from
 * 5 to 3 in a single frame adds only one.
 */
using UnityEngine;

public class EnemyCountUpper : MonoBehaviour
{

    int EnemiesLastFrame;
    int count = 0;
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
            count++;
            string s = count + "";
            TextManager.DisplayQuick(s,0.4f);
            
        }


        EnemiesLastFrame = currentEnemyCount;
    }
}
