using UnityEngine;

public class SplashScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	public void printName(){
		print (name);
	}

	/// <summary>
	/// Moves the splash to x = -20, where it is no longer in view.
	/// </summary>
	public void move(){
		transform.position = new Vector3 (-20f, 0f, 0f);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
