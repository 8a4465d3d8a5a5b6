/*
 * When an object named AIBall hits this collider, its Rigidbody2D is frozen on all axes, its
 * velocity is zeroed and it is placed on this stopper's position.
 */
using UnityEngine;

public class Stoppers : MonoBehaviour {

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.name == "AIBall")
        {
            other.gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            other.gameObject.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            other.gameObject.transform.position = transform.position;
        }
    }
}
