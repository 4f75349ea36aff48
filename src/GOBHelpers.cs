using UnityEngine;

/// <summary>
/// Marks a scene object that scripts look up by name even while it is inactive (with
/// Resources.FindObjectsOfTypeAll), such as the BlockerScreen that AdManager shows over the game
/// while an interstitial ad plays. It has no behaviour of its own.
/// </summary>
public class GOBHelpers : MonoBehaviour
{
}
