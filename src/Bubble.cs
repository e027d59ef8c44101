using UnityEngine;

/// <summary>
/// Holds state only; its empty Start and Update never move the bubble.
/// </summary>
public class Bubble : MonoBehaviour {

	public int color;
	public Vector3 v;
	public int bounceCount;
	public int state;
	public int animationStep = 0;
	public bool isConnected = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
