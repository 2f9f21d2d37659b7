/*
 * Spins the object about its local Y axis by one degree per rendered frame, wrapping the angle at
 * 360.
 */
using UnityEngine;

public class coin : MonoBehaviour {

    float angle;
    float speed = 1f;
    
    void Start () {
	
	}
	
	void Update () {
        angle = (angle + speed) % 360;

       transform.localRotation = Quaternion.Euler(new Vector3(0f, angle, 0f));
    }
}
