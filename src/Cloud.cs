using UnityEngine;

/// <summary>
/// Stores velocity only; nothing in this class applies it to the transform.
/// </summary>
public class Cloud : MonoBehaviour {

	public Vector3 v;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
