/*
 * A MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class UFOShrapnel : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	}
}
