/*
 * Moves the player and turns its contacts into game events for GameManager. Update reads a tap,
 * sends the first tap of a round to GameManager.startGame, and turns each tap into one upward and
 * sideways impulse. The trigger and collision handlers share the same rules. They do nothing
 * during game over, a continue offer, the grace period or the menu. Otherwise a block hit offers a
 * continue or ends the round, WallDown ends it, and a gem adds score and time. FixedUpdate blinks
 * the player during the grace period.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : ManagerBase
{
    private Rigidbody rigidBody;
    public float JumpForce;
    public float JumpForceLeft;
    public float JumpForceRight;
    public GameObject cube;
    public SpriteRenderer bird;
    MeshRenderer render;

    bool gameOver = false;

    public GameObject particleSystemCrash;
    public GameObject particleSystemGem;
    public Movement movement = Movement.none;

    void Start()
    {
        gameOver = false;
        rigidBody = GetComponent<Rigidbody>();

        // Doubles game speed for physics and for scaled waits alike, including the grace period in
        // GameManager.notCollider.
        Time.timeScale = 2;

        render = cube.GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Starting spot at x 0, y -10, turned 45 degrees about z.
    /// </summary>
    public void resetPlayer()
    {
        transform.position = new Vector3(0, -10f, 0f);
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 45));
    }

    /// <summary>
    /// Keeps the current height and only recentres x, so a continued round resumes where the crash
    /// happened.
    /// </summary>
    public void resetOnThisPosition()
    {
        transform.position = new Vector3(0, transform.position.y, 0f);
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 45));
    }

    /// <summary>
    /// GameManager.Start calls this, possibly before this Start has cached the body, so the
    /// component is fetched here if needed.
    /// </summary>
    public void freezePlayer()
    {
        if (rigidBody == null)
        {
            rigidBody = GetComponent<Rigidbody>();
        }

        rigidBody.isKinematic = true;
    }

    public void unfreezePlayer()
    {
        if (rigidBody == null)
        {
            rigidBody = GetComponent<Rigidbody>();
        }

        rigidBody.isKinematic = false;
    }

    /// <summary>
    /// Flips both renderers on every physics step while the grace flag is set, which makes the
    /// player blink.
    /// </summary>
    private void FixedUpdate()
    {
        if (gameManager.continueGame)
        {
            if (render.enabled)
            {
                render.enabled = false;
                bird.enabled = false;
            }

            else
            {
                render.enabled = true;
                bird.enabled = true;
            }
        }
    }

    void Update()
    {
        // Once the grace period ends, both renderers are switched back on, whichever phase the
        // blink stopped in.
        if (gameManager.continueGame == false && render.enabled == false || gameManager.continueGame == false && bird.enabled == false)
        {
            render.enabled = true;
            bird.enabled = true;
        }

        if (gameManager.isInGame())
        {
            checkTouchInput();
            // A kinematic body plus a fresh tap means the round has not started yet. startGame
            // unfreezes the body and timer before the impulse below is applied.
            if (rigidBody.isKinematic && movement != Movement.none)
            {
                gameManager.startGame();
            }
            movePlayer();
        }
    }

    public void checkTouchInput()
    {
        // Only the frame of the press counts. Screen.width / 2 uses integer division, so on a
        // 1080-pixel screen x 539 jumps left and x 540 jumps right.
        if (Input.GetMouseButtonDown(0) && gameManager.gameState != GameManager.GameState.continueGame)
        {
            if (Input.mousePosition.x < (Screen.width / 2))
            {
                movement = Movement.left;
            }
            else
            {
                movement = Movement.right;
            }
        }
    }

    void movePlayer()
    {
        switch (movement)
        {
            case Movement.left:
                {
                    // Velocity is zeroed first, so every jump gets the same impulse however the
                    // body was moving.
                    rigidBody.velocity = new Vector3(0, 0, 0);
                    rigidBody.AddForce(new Vector3(JumpForceLeft, JumpForce, 0));
                    if(bird.flipX == true)
                    {
                        bird.flipX = false;
                    }

                    soundManager.playJumpSound();
                }
                break;
            case Movement.right:
                {
                    rigidBody.velocity = new Vector3(0, 0, 0);
                    rigidBody.AddForce(new Vector3(JumpForceRight, JumpForce, 0));
                    if (bird.flipX == false)
                    {
                        bird.flipX = true;
                    }

                    soundManager.playJumpSound();
                }
                break;
            default:
                break;
        }

        // Clearing movement makes each tap give exactly one impulse.
        movement = Movement.none;
    }

    void OnTriggerEnter(Collider other)
    {

        // The four guards keep hits from ending or pausing the round during game over, a continue
        // offer, the grace period or the menu.
        if (gameManager.isGameOver())
        {
            return;
        }

        if (gameManager.isContinue())
        {
            return;
        }

        if (gameManager.continueGame)
        {
            return;
        }

        if (gameManager.gameState == GameManager.GameState.menu)
        {
            return;
        }

        // The order of checks matters. If no video is ready, isNewGame becomes false here, so the
        // Block check further down also matches in this same call and the round ends at once. When
        // a continue is offered, isNewGame stays true and that later check is skipped.
        if (other.tag == "Block" && gameManager.isNewGame == true)
        {
            if (AdSDK.stateVideo == AdSDK.STATE.Ready)
            {
                playerManager.freezePlayer();
                timerManager.freezeTimer();
                cameraManager.shake();
                soundManager.playShatterSound();
                Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
                gameManager.gameState = GameManager.GameState.continueGame;
                gameManager.ContinueGame();
            }
            else
            {
                AdSDK.PreloadVideoAd();
                gameManager.isNewGame = false;
            }
        }

        if (other.tag == "WallDown")
        {
            rigidBody.velocity = new Vector3(0, 0, 0);
            cameraManager.shake();
            soundManager.playShatterSound();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
            gameManager.gameOver();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
        }

        if (other.tag == "Block"  && gameManager.isNewGame == false)
        {
            rigidBody.velocity = new Vector3(0, 0, 0);
            cameraManager.shake();
            soundManager.playShatterSound();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
            gameManager.gameOver();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
        }

        // Deactivating the gem returns it to GameManager's pool. Each gem adds 2 to the timer.
        if (other.tag == "Gem")
        {
            scoreManager.addScore();
            timerManager.addTime(2f);
            soundManager.playGemSound();
            other.gameObject.SetActive(false);
            Instantiate(particleSystemGem, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
        }
    }

    /// <summary>
    /// Applies the same rules as OnTriggerEnter to solid contacts, reading the tag through
    /// other.transform.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        Debug.Log("WORK 111111");
        if (gameManager.isGameOver())
        {
            return;
        }

        if (gameManager.isContinue())
        {
            return;
        }

        if (gameManager.continueGame)
        {
            return;
        }

        if (gameManager.gameState == GameManager.GameState.menu)
        {
            return;
        }

        if (other.transform.tag == "Block" && gameManager.isNewGame == true)
        {
            if (AdSDK.stateVideo == AdSDK.STATE.Ready)
            {
                playerManager.freezePlayer();
                timerManager.freezeTimer();
                cameraManager.shake();
                soundManager.playShatterSound();
                Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
                gameManager.gameState = GameManager.GameState.continueGame;
                gameManager.ContinueGame();
            }
            else
            {
                AdSDK.PreloadVideoAd();
                gameManager.isNewGame = false;
            }
        }

        if (other.transform.tag == "WallDown")
        {
            rigidBody.velocity = new Vector3(0, 0, 0);
            cameraManager.shake();
            soundManager.playShatterSound();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
            gameManager.gameOver();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
        }

        if (other.transform.tag == "Block" && gameManager.isNewGame == false)
        {
            rigidBody.velocity = new Vector3(0, 0, 0);
            cameraManager.shake();
            soundManager.playShatterSound();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
            gameManager.gameOver();
            Instantiate(particleSystemCrash, new Vector3(transform.position.x, transform.position.y, -4f), Quaternion.identity);
        }
    }

    public enum Movement { none, left, right}
}
