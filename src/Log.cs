/*
 * Debug output of the game's own code, printed through Debug.Log.
 */
using UnityEngine;

public static class Log
{
	public static void LogDebug(string msg)
	{
		Debug.Log(msg);
	}
}
