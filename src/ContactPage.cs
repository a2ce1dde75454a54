using UnityEngine;

/// <summary>
/// Contact page placeholder with no behavior of its own.
/// </summary>
public class ContactPage : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
