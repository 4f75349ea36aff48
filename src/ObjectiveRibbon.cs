/*
 * Declares a component that has no fields or methods.
 */
using DRANORIX;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveRibbon : MonoBehaviour {
	
}
