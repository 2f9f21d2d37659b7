/*
 * Drives the camera. FixedUpdate raises it to the player's height but never lowers it. Update
 * plays a decaying random shake started by shake() and, once the shake runs out, restores the
 * position and rotation saved when it began.
 */
using System;
using UnityEngine;

public class CameraManager : ManagerBase
{
    public Transform WallLeft;
    public Transform WallRight, WallDown;
    public SpriteRenderer Sun, Gradient;
    public Sprite sun1, sun2, sun3, sun4,sun5,sun6,sun7;
    public Sprite gradient1,gradient2,gradient3,gradient4,gradient5,gradient6,gradient7;
    public Transform player;
    public bool Shaking;
    private float shake_intensity;
    private float shake_decay;
    private Vector3 originPosition;
    private Quaternion originRotation;
    private int pixelWidth;

    private void Start()
    {
        Shaking = false;
        shake_intensity = 0;
    }

    public void resetCamera()
    {
        // Places the camera at x 0, y 0 and z -10, the same x and depth that moveUp keeps.
        transform.position = new Vector3(0, 0, -10);
        transform.rotation = Quaternion.identity;
    }

    // Update is called once per frame
    void Update()
    {
        // Starting at 0.5 and losing 0.02 per frame, the shake lasts about 25 frames. Position
        // moves by up to the current intensity, and each rotation component by up to a tenth of
        // it.
        if (shake_intensity > 0) {
            transform.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
            transform.rotation = new Quaternion(
                originRotation.x + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.y + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.z + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.w + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f);
            shake_intensity -= shake_decay;
        }
        else if(Shaking)
        {
            Shaking = false;
            transform.position = originPosition;
            transform.rotation = originRotation;
        }
    }
    public void SetShaking(bool value)
    {
        this.Shaking = value;
    }
    public bool  GetShaking()
    {
        return Shaking;
    }
    void moveUp()
    {
        // Follows upward only: x stays at 0, and the camera does not move while the player falls
        // below it.
        if (player.transform.position.y > transform.position.y)
        {
            transform.position = new Vector3(0, player.transform.position.y, -10); 
        }
    }
    
    void FixedUpdate()
    {
        moveUp();
    }

    public void shake()
    {
        // Saves the pose that the shake jitters around and returns to; calling shake() again
        // mid-shake saves the already-jittered pose.
        originPosition = transform.position;
        originRotation = transform.rotation;
        shake_intensity = .5f;
        shake_decay = 0.02f;
        Shaking = true;
    }
}
