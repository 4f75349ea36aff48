// The Challenge scene, built in code as its scene file would hold it.
using UnityEngine;

public static class ChallengeScene
{
	public static void Build()
	{
	}
}
