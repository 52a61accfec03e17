/*
 * Keeps a list of hacker room containers and activates one at a time. SwitchActiveRoom maps a
 * HackerFlows value to a list entry, registers it with the achievements board and destroys the
 * other rooms' dynamic objects. RemoveAllHackerroomCopies destroys the copies and empties the
 * list.
 */
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Assets.Scripts.Utilities;

    public class HackerRoomManager : MonoBehaviour
    {
        public static HackerRoomManager Instance;
        public GameObject HackerBase;
        public HackerRoomContainer CurrentRoom;
        public List<HackerRoomContainer> Rooms = new List<HackerRoomContainer>();
        [Space(20)] public int HackerRoomsCount = 6; 

        void Awake()
        {
          // A static handle; the last manager to awaken replaces any earlier one.
          Instance = this;
        }

        public void SwitchActiveRoom(HackerFlows hackerRoomId)
        {
            for (int i = 0; i < Rooms.Count; i++)
            {
                Rooms[i].gameObject.SetActive(false);
            }
            // The enum value is one-based, so value 1 selects Rooms[0]; a value of 0 or one above
            // the count throws.
            CurrentRoom = Rooms[(int)hackerRoomId - 1];
            CurrentRoom.gameObject.SetActive(true);
            AchievementsSystem.FindAndAddBoard(CurrentRoom);
            AchievementsSystem.UpdateAchievementsBoard();

            for (int i = 0; i < Rooms.Count; i++)
            {
                if (Rooms[i] != null && 
                    Rooms[i] != CurrentRoom && 
                    Rooms[i] != HackerBase.GetComponent<HackerRoomContainer>())
                {
                    // The room attached to HackerBase keeps its dynamic objects even while
                    // inactive.
                    Destroy(Rooms[i].DynamicObjects);
                }
            }
        }

        public void RemoveAllHackerroomCopies()
        {
            // With zero or one room nothing is destroyed; the list is just replaced.
            if (Rooms.Count <= 1)
            {
                Rooms = new List<HackerRoomContainer>();
                return;
            }

            // Index 0 is kept alive, yet the list is emptied afterwards, so that room is no longer
            // tracked; DestroyImmediate removes the copies at once.
            for (int i = 1; i < Rooms.Count; i++)
            {
                if (Rooms[i] != null && Rooms[i].gameObject != null && Rooms[i].gameObject != HackerBase)
                {
                    DestroyImmediate(Rooms[i].gameObject);
                }
            }
            Rooms = new List<HackerRoomContainer>();
        }

        public void UpdateHackersStaticGeometry()
        {
        }

        public void CreateNewHackerroomCopies()
        {
        }
    }
