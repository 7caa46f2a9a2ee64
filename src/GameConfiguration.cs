/*
 * Static, process-wide state shared by Gameplay, InAir and Parking: audio flags and volume, the
 * selected level, vehicle and mode, and gameState (0 while playing, 1 once failed).
 */
using UnityEngine;

public static class GameSettings
{
    public static bool sound=true,  music=true;
    public static float volume =1;
}
public static class GameConfiguration
{
    public static bool levelRestarted;
	public static int gameState;
	public static int gameMode;
	public static int vehicleSelected;
	public static int levelSelected;
    public static int totalLevels = 10;
}
