/*
 * Animates the scene each physics step. The bird bobs vertically between local y 200 and 250, and
 * three clouds drift horizontally at different speeds. Each cloud jumps to the opposite edge when
 * it passes its limit.
 */
using UnityEngine;
using UnityEngine.UI;

public class BirdFly : MonoBehaviour
{
    /// <summary>
    /// Shared speed factor: the bird moves velocity/4 per fixed step, and the clouds move 0.5, 0.8
    /// and 0.3 times velocity.
    /// </summary>
    public float velocity = 2.0f;

    private bool up;
    public GameObject bird;
    Vector3 startPos = new Vector3(0, 200, 0);
    Vector3 finalPos = new Vector3(0, 250, 0);

    public GameObject cloud1, cloud2, cloud3, game;

    int tmp = 0;


    // Start is called before the first frame update
    void Start()
    {
        // The bird always starts rising; at velocity 2 it moves 0.5 per step, so it covers the 50
        // units between 200 and 250 in 100 steps.
        up = true;
    }

    private void FixedUpdate()
    {
        

        if (up){
            bird.transform.localPosition = new Vector3(bird.transform.localPosition.x, bird.transform.localPosition.y + velocity / 4, 0);
        }
        if (!up) {
            bird.transform.localPosition = new Vector3(bird.transform.localPosition.x, bird.transform.localPosition.y - velocity / 4, 0);
        }
        // Direction flips only after the move, so the bird can pass a bound by up to one step
        // before turning back.
        if (up && bird.transform.localPosition.y >= finalPos.y){
            Debug.Log("up");
            up = false;
        }
        if (!up && bird.transform.localPosition.y <= startPos.y){
            Debug.Log("!up");
            up = true;
        }
        if (cloud1.transform.localPosition.x < 1100){
            // The two-argument Vector3 constructor sets z to 0.
            cloud1.transform.localPosition = new Vector3(cloud1.transform.localPosition.x + velocity * 0.5f, cloud1.transform.localPosition.y);
        }
        if (cloud1.transform.localPosition.x >= 1100){
            // Wraps to the opposite edge rather than reversing; cloud2 below runs the other way,
            // leftward from 900 to -900.
            cloud1.transform.localPosition = new Vector3(-1100, cloud1.transform.localPosition.y);
        }
        if (cloud2.transform.localPosition.x > -900){
            cloud2.transform.localPosition = new Vector3(cloud2.transform.localPosition.x - velocity * 0.8f, cloud2.transform.localPosition.y);
        }
        if (cloud2.transform.localPosition.x <= -900)
        {
            cloud2.transform.localPosition = new Vector3(900, cloud2.transform.localPosition.y);
        }
        if (cloud3.transform.localPosition.x < 1200)
        {
            cloud3.transform.localPosition = new Vector3(cloud3.transform.localPosition.x + velocity * 0.3f, cloud3.transform.localPosition.y);
        }
        if (cloud3.transform.localPosition.x >= 1200)
        {
            cloud3.transform.localPosition = new Vector3(-1200, cloud3.transform.localPosition.y);
        }
    }
   
    

}
