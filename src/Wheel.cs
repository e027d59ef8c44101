using UnityEngine;

/// <summary>
/// Holds the wheel's spin only; Game slows it by angularDrag and turns the panel to angle.
/// </summary>
public class Wheel : MonoBehaviour {

	public float angle;
	public float angularVelocity;
	public float angularDrag = 0.005f;
}
