/*
 * Asset holding the list of game mode data, looked up by game type.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/GameData/GameModeContainer")]
public class GameModesContainer : ScriptableObject
{
      public List<GameData> gameModesList = new List<GameData>();

      public GameData GetGameDataFromID(GameType type)
      {
            // A linear scan in which the first entry with a matching type wins, and null is
            // returned when none match.
            for(int i = 0; i < gameModesList.Count; i ++)
            {
                  if(gameModesList[i].gameType == type)
                        return gameModesList[i];
            }
            return null;
      }
}
