/*
 * Holds the name that Game01 compares to decide whether two touched birds carry matching bubbles.
 */
using UnityEngine;

public class Bubble01 : MonoBehaviour {

	public string Name ;
}
