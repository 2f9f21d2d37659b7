/*
 * Deactivates this obstacle when a collider tagged "WallDown" leaves its trigger volume; the empty
 * Start and Update do nothing.
 */
using UnityEngine;

public class disableObstacles : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "WallDown")
        {
            gameObject.SetActive(false);
        }
    }
}
