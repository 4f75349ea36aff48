/*
 * Declares a component that has no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MissionGlowie : MonoBehaviour {
}
