// The Level scene, built in code as its scene file would hold it.
using UnityEngine;

public static class LevelScene
{
	public static void Build()
	{
	}
}
