/*
 * An empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using DRANORIX;

public class TileShrapnel : MonoBehaviour {
}
