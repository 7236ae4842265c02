/*
 * Two standalone enums, one with three time scopes and one with two queue modes.
 */
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime } 
public enum TTSQueueMode { Flush, Add }
