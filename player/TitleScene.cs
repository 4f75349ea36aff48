// The Title scene, built in code as its scene file would hold it.
using UnityEngine;

public static class TitleScene
{
	public static void Build()
	{
	}
}
