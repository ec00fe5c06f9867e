using UnityEngine;
using System;

[Serializable]
public class Wave
{
	public bool isBossWave = false;
	public int waveStartTime;		// Time in seconds
	public int enemiesStageTime;
	/// <summary>
	/// Values 0, 1 and 2 stand for the easy, normal and hard enemy toggles; the default holds one 0
	/// entry.
	/// </summary>
	public int[] enemyTypes = new int[1];
	public int enemiesPerSpawn = 2;	// Amount of enemies that spawn at once per portal
	public int spawnIterations = 1; // Amount of times this wave will spawn
	public int spawnDelaySeconds = 5;	// Delay before this wave will spawn again
}
