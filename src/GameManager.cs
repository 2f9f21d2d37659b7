/*
 * Runs the round state machine and a pooled stream of obstacles. Awake fills pools of inactive
 * blocks, small blocks and gems. While the state is game or continueGame, Update takes free
 * objects from the pools through spawnRow, and clearObstacles returns every object by deactivating
 * it. UI buttons switch panels and gameState through playClicked, startGame, menu, the tutorial
 * handlers and the rate and continue handlers. PlayerManager reads gameState, isNewGame and
 * continueGame to decide whether a crash offers a continue or ends the round through gameOver,
 * which counts rounds in PlayerPrefs to choose a rate prompt, an interstitial or the plain
 * game-over panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : ManagerBase
{
    public GameObject BlockGO, SmallBlockGO, GemGO;
    /// <summary>
    /// Anchor for the next row. It starts at y 12 and climbs by 30 after each spawnRow, so rows
    /// land at y 12, 42, 72 and so on.
    /// </summary>
    Vector3 gamePosition;
    public enum GameState {firstStart, menu, tutorial, game, gameOver, rateGame, continueGame}
    public GameState gameState;
    public GameObject firstStartPanel, menuPanel, gameOverPanel, gamePanel, rulesPanel, rateGamePanel, continueGamePanel;
    public GameObject soundOn, soundOff;
    public Camera gameCamera;
    public GameObject playerBird;
    public Text scoreText, gameOverScoreText, gameOverHiScoreText;
    public Image miniTut, tut1, tut2, tut3, tut4;
    public Text tutBackButton, tutNextButton;

    int skyNumber;
    
    private UnityEngine.Random random;
    
    /// <summary>
    /// A pooled object counts as free while it is inactive in the hierarchy. getBlock,
    /// getSmallBlock and getGem each hand out the first free one.
    /// </summary>
    private List<GameObject> blockList = new List<GameObject>();
    private List<GameObject> smallBlockList = new List<GameObject>();
    private List<GameObject> gemList = new List<GameObject>();
    /// <summary>
    /// Mirrors the PlayerPrefs key isRate, and Update refreshes it only while the state is
    /// rateGame. gameOver reads PlayerPrefs directly, not this field.
    /// </summary>
    public int isRate; //0 - not set, 1 - rated

    /// <summary>
    /// True while a crash into a block may still offer a continue. ifYes clears it, so the next
    /// block hit in that round ends the game. resetGame and gameOver set it back to true.
    /// </summary>
    public bool isNewGame;
    /// <summary>
    /// Grace flag. notCollider holds it true for five seconds after a continue, and PlayerManager
    /// ignores every hit and blinks the player during that time.
    /// </summary>
    public bool continueGame;

    public GameObject leftWall, rightWall;

    /// <summary>
    /// Round interval for the rate prompt that gameOver checks against roundsCount.
    /// </summary>
    public int Numbers = 8;

    /// <summary>
    /// Rounds ended in this session. playClicked picks a new sky on every third one.
    /// </summary>
    private int countGame;


    void Awake()
    {
        random = new UnityEngine.Random();
        gamePosition = new Vector3(0, 12f, 0);

        // Ten big blocks. Update spawns only while fewer than four are active, one row per frame,
        // so the spawner itself never has more than four in use.
        for (int i = 0; i < 10; i++)
        {
            GameObject obs = Instantiate(BlockGO, new Vector3(0, -40f, 0), Quaternion.identity);
            obs.transform.SetParent(transform, false);
            obs.SetActive(false);
            obs.transform.position = gamePosition;
            blockList.Add(obs);
        }

        // Thirty each of small blocks and gems, because every row takes two small blocks and one
        // or two gems.
        for (int i = 0; i < 30; i++)
        {
            GameObject gameObs = Instantiate(SmallBlockGO, new Vector3(0, -40f, 0), Quaternion.identity);
            GameObject gemObs = Instantiate(GemGO, new Vector3(0, -40f, 0), Quaternion.identity);
            gameObs.transform.SetParent(transform, false);
            gameObs.SetActive(false);
            smallBlockList.Add(gameObs);
            gemObs.transform.SetParent(transform, false);
            gemObs.SetActive(false);
            gemList.Add(gemObs);
        }
    }

    void Start()
    {
        soundManager.PlayMusicGame();

        // GetInt returns 0 for a missing key, so sound starts off until the player switches it on
        // through soundTrigger.
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            soundManager.OnOff = true;
            soundManager.Play();
            soundOff.SetActive(false);
            soundOn.SetActive(true);
        }
        else
        {
            soundManager.OnOff = false;
            soundManager.StopPlay();
            soundOff.SetActive(true);
            soundOn.SetActive(false);
        }

        // World-space corners of the viewport. Only their x values are used, to put the side walls
        // at the screen's left and right edges for any aspect ratio.
        var first = gameCamera.ViewportToWorldPoint(new Vector2(0, 0));
        var last = gameCamera.ViewportToWorldPoint(new Vector2(1, 1));

        cameraManager.WallLeft.transform.position = new Vector3(first.x, cameraManager.WallLeft.transform.position.y, cameraManager.WallLeft.transform.position.z);
        cameraManager.WallRight.transform.position = new Vector3(last.x, cameraManager.WallRight.transform.position.y, cameraManager.WallRight.transform.position.z);

        isNewGame = true;
        continueGame = false;
        cameraManager.Sun.sprite = cameraManager.sun1;
        cameraManager.Gradient.sprite = cameraManager.gradient1;

        // The game always opens on the first-start panel with the player frozen and hidden. Play
        // begins only through playClicked.
        gameState = GameState.firstStart;
        playerManager.freezePlayer();
        firstStartPanel.SetActive(true);
        menuPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        gamePanel.SetActive(false);
        rulesPanel.SetActive(false);
        rateGamePanel.SetActive(false);
        continueGamePanel.SetActive(false);
        playerBird.SetActive(false);

        AdSDK.SetSideBannerVisible(true);
        AdSDK.PreloadInterstitialAd();
        AdSDK.PreloadVideoAd();

        // An interstitial is shown at launch only if one is already loaded. Another is preloaded
        // right after for later use.
        if (AdSDK.stateInterstitial == AdSDK.STATE.Ready)
        {
            AdSDK.ShowInterstitialAd();
            AdSDK.PreloadInterstitialAd();
        }
    }

    void Update()
    {
        // Runs every frame, so the menu branch keeps re-applying the default sky and hiding the
        // panels for as long as the menu is open.
        switch (gameState)
        {
            case GameState.menu:
                {
                    playerBird.SetActive(false);
                    cameraManager.Sun.sprite = cameraManager.sun1;
                    cameraManager.Gradient.sprite = cameraManager.gradient1;
                    gamePanel.SetActive(false);
                    rateGamePanel.SetActive(false);
                    gameOverPanel.SetActive(false);
                    continueGamePanel.SetActive(false);
                    if (playerBird.activeSelf)
                    {
                        playerBird.SetActive(false);
                    }
                }
                break;
            case GameState.tutorial:
                break;
            case GameState.game:
                {
                    playerBird.SetActive(true);
                    if (!playerBird.activeSelf)
                    {
                        playerBird.SetActive(true);
                    }
                    // Escape leaves the round for the menu. The break skips the score update and
                    // spawning below for this frame.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        cameraManager.Sun.sprite = cameraManager.sun1;
                        cameraManager.Gradient.sprite = cameraManager.gradient1;
                        gameState = GameState.menu;
                        menu();
                        break;
                    }
                    // D4 pads to four digits, so a score of 7 shows as SCORE: 0007.
                    scoreText.text = "SCORE: " + scoreManager.getScore().ToString("D4");
                    // Keeps the stream topped up by spawning one row in any frame where fewer than
                    // four blocks are active.
                    if (getObstacleCount() < 4)
                    {
                        spawnRow();
                    }
                }
                break;
            case GameState.gameOver:
                {

                    gameOverScoreText.text = "SCORE: " + scoreManager.getScore().ToString("D4");
                    gameOverHiScoreText.text = "BEST SCORE: " + scoreManager.getHiScore().ToString("D4");
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        menu();
                    }
                }
                break;
            case GameState.rateGame:
                {
                    isRate = PlayerPrefs.GetInt("isRate");
                }
                break;
            case GameState.continueGame:
                {
                    // Rows keep coming while the continue offer is shown, so the stream is in
                    // place when play resumes.
                    if (getObstacleCount() < 4)
                    {
                        spawnRow();
                    }
                }
                break;
            default:
                break;
        }
    }

    public void soundTrigger()
    {
        // Toggles on the player's real playing status rather than OnOff. It saves the choice under
        // the key sound, which Start reads on the next launch.
        if (soundManager.isPlayed())
        {
            Debug.Log("Off Sound");
            soundManager.StopPlay();
            PlayerPrefs.SetInt("sound", 0);
            soundOff.SetActive(true);
            soundOn.SetActive(false);
            soundManager.OnOff = false;
        }
        else if (!soundManager.isPlayed())
        {
            Debug.Log("On Sound");
            soundManager.Play();
            PlayerPrefs.SetInt("sound", 1);
            soundOff.SetActive(false);
            soundOn.SetActive(true);
            soundManager.OnOff = true;
        }
    }

    public void gameOver()
    {
        // Counts every call, even one made while the menu is open. The persistent roundsCount
        // below skips that case.
        countGame++;
        timerManager.freezeTimer();
        // A round that ends with the state already at menu is not counted in PlayerPrefs and shows
        // no panel.
        if (gameState != GameState.menu)
        {
            PlayerPrefs.SetInt("roundsCount", PlayerPrefs.GetInt("roundsCount") + 1);

            // Example with Numbers at 8: roundsCount 8, 16, 24 and 32 show the rate prompt until
            // the game is rated, while 40 is also a multiple of 5 and takes the ad branch. Rounds
            // 5, 10, 15 and so on show an interstitial if one is loaded. Every other round goes
            // straight to the game-over panel.
            if (PlayerPrefs.GetInt("roundsCount") % Numbers == 0 && PlayerPrefs.GetInt("roundsCount") % 5 != 0 && PlayerPrefs.GetInt("isRate") == 0)
            {
                continueGamePanel.SetActive(false);
                gameState = GameState.rateGame;
                gamePanel.SetActive(false);
                rateGamePanel.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("roundsCount") % 5 == 0)
            {
                if (AdSDK.stateInterstitial == AdSDK.STATE.Ready)
                {
                    AdSDK.ShowInterstitialAd();
                    AdSDK.PreloadInterstitialAd();
                }
                else
                {
                    AdSDK.PreloadInterstitialAd();
                }
                continueGamePanel.SetActive(false);
                gameState = GameState.gameOver;
                StartCoroutine("Pause");
                gameOverPanel.SetActive(true);
                gamePanel.SetActive(false);

                // Resetting isNewGame lets the next round offer a continue again.
                if (isNewGame == false)
                {
                    isNewGame = true;
                }
            }
            else
            {
                continueGamePanel.SetActive(false);
                gameState = GameState.gameOver;
                StartCoroutine("Pause");
                gameOverPanel.SetActive(true);
                gamePanel.SetActive(false);

                if (isNewGame == false)
                {
                    isNewGame = true;
                }
            }
        }
    }

    IEnumerator Pause()
    {
        yield return new WaitForSeconds(1.5f);
    }

    /// <summary>
    /// Opens the store listing and stores isRate as 1, so gameOver no longer shows the prompt. It
    /// then moves on to the normal game-over panel.
    /// </summary>
    public void RateApp()
    {
        Application.OpenURL("market://details?id=bird.gravity.light/");
        PlayerPrefs.SetInt("isRate", 1);
        rateGamePanel.SetActive(false);
        gameState = GameState.gameOver;
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// Leaves isRate at 0, so the prompt comes back on a later multiple of Numbers.
    /// </summary>
    public void LaterRate()
    {
        rateGamePanel.SetActive(false);
        gameState = GameState.gameOver;
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// Called from PlayerManager after a block hit while a rewarded video is ready. It swaps the
    /// HUD for the continue panel unless the menu is open.
    /// </summary>
    public void ContinueGame()
    {
        if (gameState != GameState.menu)
        {
            gameState = GameState.continueGame;
            continueGamePanel.SetActive(true);
            gamePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Five seconds of scaled time. PlayerManager sets Time.timeScale to 2, so this is about two
    /// and a half real seconds.
    /// </summary>
    IEnumerator notCollider()
    {
        continueGame = true;
        yield return new WaitForSeconds(5);
        continueGame = false;
    }

    /// <summary>
    /// Play resumes whether or not a video was loaded; it only preloads the next one. The player
    /// keeps its height, returns to x 0 and is frozen, and the timer is reset and frozen, so the
    /// next tap restarts both through startGame. Setting isNewGame to false makes the next block
    /// hit end the round.
    /// </summary>
    public void ifYes()
    {
        if (AdSDK.stateVideo == AdSDK.STATE.Ready)
        {
            AdSDK.ShowVideoAd();
            AdSDK.PreloadVideoAd();
        }
        else
        {
            AdSDK.PreloadVideoAd();
        }

        StartCoroutine("notCollider");
        playerManager.resetOnThisPosition();
        playerManager.freezePlayer();
        timerManager.resetTimer();
        timerManager.freezeTimer();
        gameState = GameState.game;
        continueGamePanel.SetActive(false);
        gamePanel.SetActive(true);
        
        isNewGame = false;
    }

    /// <summary>
    /// Declining the continue ends the round through the normal gameOver path, so the round is
    /// counted and the panel choice applies.
    /// </summary>
    public void ifNo()
    {
        playerManager.unfreezePlayer();
        gameState = GameState.gameOver;
        gameOver();
    }

    /// <summary>
    /// Returns every pooled object at once. This is the only place here that frees blocks in bulk.
    /// </summary>
    void clearObstacles()
    {
        foreach (GameObject o in blockList)
        {
            o.SetActive(false);
        }

        foreach (GameObject o in smallBlockList)
        {
            o.SetActive(false);
        }

        foreach (GameObject o in gemList)
        {
            o.SetActive(false);
        }
    }

    /// <summary>
    /// Builds one row around gamePosition: a block on it, a gem up to 1 unit to the side, a second
    /// gem 7 to 10 units lower on four draws in ten, one small block 4 to 6 units below and another
    /// 6 to 9 above.
    /// </summary>
    void spawnRow()
    {
        Debug.Log("SPAWN ROW");
        // List.Find returns null when every pooled block is active, so the pools must stay larger
        // than what the spawn rules can use.
        GameObject obs = getBlock();

        obs.transform.position = new Vector3(gamePosition.x, gamePosition.y, gamePosition.z);
        obs.SetActive(true);

        // A reused object may still have children switched off from an earlier spawn, so all of
        // them are re-enabled. Any child more than 20 units below the camera is then switched off
        // again.
        foreach (Transform child in obs.transform)
        {
            child.gameObject.SetActive(true);
            if (child.gameObject.transform.position.y < cameraManager.transform.position.y - 20f)
            {
                child.gameObject.SetActive(false);
            }
        }

        GameObject gameObs = getGem();

        gameObs.transform.position = new Vector3(gamePosition.x + UnityEngine.Random.Range(-1f, 1f), gamePosition.y, gamePosition.z);
        gameObs.SetActive(true);

        foreach (Transform child in gameObs.transform)
        {
            child.gameObject.SetActive(true);
            if (child.gameObject.transform.position.y < cameraManager.transform.position.y - 20f)
            {
                child.gameObject.SetActive(false);
            }
        }

        // Range with int bounds excludes the maximum, so chance runs from 0 to 9 and chance > 5
        // holds for 6 to 9, four draws in ten.
        int chance = UnityEngine.Random.Range(0, 10);

        if (chance > 5)
        {
            gameObs = getGem();
            // Range(7, 10f) mixes an int and a float, so the float overload is used and the offset
            // can be any value from 7 to 10.
            gameObs.transform.position = new Vector3(gamePosition.x + UnityEngine.Random.Range(-2f, 2f), gamePosition.y - UnityEngine.Random.Range(7, 10f), gamePosition.z);
            gameObs.SetActive(true);

            foreach (Transform child in gameObs.transform)
            {
                child.gameObject.SetActive(true);
            }
        }

        gameObs = getSmallBlock();

        gameObs.transform.position = new Vector3(gamePosition.x + UnityEngine.Random.Range(-2f, 2f), gamePosition.y - UnityEngine.Random.Range(4, 6f), gamePosition.z);
        gameObs.SetActive(true);

        foreach (Transform child in gameObs.transform)
        {
            child.gameObject.SetActive(true);
            if (child.gameObject.transform.position.y < cameraManager.transform.position.y - 20f)
            {
                child.gameObject.SetActive(false);
            }
        }

        gameObs = getSmallBlock();

        gameObs.transform.position = new Vector3(gamePosition.x + UnityEngine.Random.Range(-2f, 2f), gamePosition.y + UnityEngine.Random.Range(6, 9f), gamePosition.z);
        gameObs.SetActive(true);

        foreach (Transform child in gameObs.transform)
        {
            child.gameObject.SetActive(true);
        }

        // The next row sits 30 units higher at a random x from -6 to 6. For example, a row at y 12
        // is followed by one at y 42.
        gamePosition = new Vector3(UnityEngine.Random.Range(-6f, 6f), gamePosition.y + 30f, 0);
    }

    int getObstacleCount()
    {
        // Counts only active big blocks, so small blocks and gems never hold back spawning.
        return blockList.FindAll(o => o.gameObject.activeInHierarchy == true).Count;
    }

    GameObject getBlock()
    {
        GameObject o = blockList.Find(b => b.gameObject.activeInHierarchy == false);
        return o;
    }

    GameObject getSmallBlock()
    {
        GameObject o = smallBlockList.Find(b => b.gameObject.activeInHierarchy == false);
        return o;
    }

    GameObject getGem()
    {
        GameObject o = gemList.Find(g => g.gameObject.activeInHierarchy == false);
        return o;
    }

    public bool isGameOver()
    {
        if (gameState == GameState.gameOver)
        {
            return true;
        }
        return false;
    }

    public bool isContinue()
    {
        if (gameState == GameState.continueGame)
        {
            return true;
        }
        return false;
    }

    public bool isInGame()
    {
        if (gameState == GameState.game)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Freezes the timer and deactivates every obstacle, so the next round starts with all pools
    /// free.
    /// </summary>
    public void menu()
    {
        cameraManager.Sun.sprite = cameraManager.sun1;
        cameraManager.Gradient.sprite = cameraManager.gradient1;
        gameState = GameState.menu;
        timerManager.freezeTimer();
        firstStartPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        gamePanel.SetActive(false);
        rulesPanel.SetActive(false);
        clearObstacles();
        menuPanel.SetActive(true);
    }

    public void playClicked()
    {
        // True only after 3, 6, 9 or more game overs in this session. Until then each round keeps
        // the current sky, which starts as the first sun and gradient pair.
        if (countGame % 3 == 0 && countGame != 0)
        {
            // Int Range excludes 7, giving one of the seven sun and gradient pairs from 0 to 6. A
            // draw of 0 restores the default pair.
            skyNumber = UnityEngine.Random.Range(0, 7);

            switch (skyNumber)
            {
                case 0:
                    cameraManager.Sun.sprite = cameraManager.sun1;
                    cameraManager.Gradient.sprite = cameraManager.gradient1;
                    break;
                case 1:
                    cameraManager.Sun.sprite = cameraManager.sun2;
                    cameraManager.Gradient.sprite = cameraManager.gradient2;
                    break;
                case 2:
                    cameraManager.Sun.sprite = cameraManager.sun3;
                    cameraManager.Gradient.sprite = cameraManager.gradient3;
                    break;
                case 3:
                    cameraManager.Sun.sprite = cameraManager.sun4;
                    cameraManager.Gradient.sprite = cameraManager.gradient4;
                    break;
                case 4:
                    cameraManager.Sun.sprite = cameraManager.sun5;
                    cameraManager.Gradient.sprite = cameraManager.gradient5;
                    break;
                case 5:
                    cameraManager.Sun.sprite = cameraManager.sun6;
                    cameraManager.Gradient.sprite = cameraManager.gradient6;
                    break;
                case 6:
                    cameraManager.Sun.sprite = cameraManager.sun7;
                    cameraManager.Gradient.sprite = cameraManager.gradient7;
                    break;

                default:
                    break;
            }
        }

        menuPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        rulesPanel.SetActive(false);
        gamePanel.SetActive(true);
        // The mini tutorial stays visible until the first tap, when startGame hides it.
        miniTut.gameObject.SetActive(true);
        scoreManager.clearScore();
        timerManager.resetTimer();
        resetGame();
    }

    /// <summary>
    /// Puts the next row back at y 12, frees the pools, resets player and camera, then enters game
    /// with the player frozen. PlayerManager waits for a tap before calling startGame, so the round
    /// does not move until then.
    /// </summary>
    void resetGame()
    {
        if (isNewGame == false)
        {
            isNewGame = true;
        }

        gamePosition = new Vector3(0, 12, 0);
        clearObstacles();
        playerManager.resetPlayer();
        cameraManager.resetCamera();
        gameState = GameState.game;
        playerManager.freezePlayer();
    }

    /// <summary>
    /// PlayerManager calls this on the first tap of a round, while the body is still kinematic. It
    /// starts physics and the timer together.
    /// </summary>
    public void startGame()
    {
        playerManager.unfreezePlayer();
        timerManager.unfreezeTimer();
        miniTut.gameObject.SetActive(false);
    }

    public void exitClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// Current tutorial page, from 1 to 4. rulesClicked resets it to 1.
    /// </summary>
    int tutstate = 1;
    public void rulesClicked()
    {
        menuPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        gamePanel.SetActive(false);
        rulesPanel.SetActive(true);
        tutstate = 1;
        setTutButtons();
        activateTutImage(tutstate);
    }
    public void rulesNextClicked()
    {
        soundManager.playGemSound();
        // Next on the last page goes back to the menu instead of moving past page 4.
        if (tutstate == 4)
        {
            menu();
            return;
        }
        if (tutstate < 4)
        {
            tutstate++;
        }
        activateTutImage(tutstate);
        setTutButtons();
    }

    public void rulesBackClicked()
    {
        soundManager.playGemSound();
        // Back on the first page goes back to the menu.
        if (tutstate == 1)
        {
            menu();
            return;
        }
        if (tutstate > 1)
        {
            tutstate--;
        }
        activateTutImage(tutstate);
        setTutButtons();
    }

    /// <summary>
    /// The end pages relabel their outward button as MENU, matching what rulesNextClicked and
    /// rulesBackClicked do there.
    /// </summary>
    public void setTutButtons()
    {
        tutNextButton.text = "NEXT";
        tutBackButton.text = "BACK";
        if (tutstate == 1)
        {
            tutBackButton.text = "MENU";
        }
        if (tutstate == 4)
        {
            tutNextButton.text = "MENU";
        }
    }

    /// <summary>
    /// Hides all four pages, then shows the one for num. A value outside 1 to 4 leaves every page
    /// hidden.
    /// </summary>
    public void activateTutImage (int num)
    {
        tut1.gameObject.SetActive(false);
        tut2.gameObject.SetActive(false);
        tut3.gameObject.SetActive(false);
        tut4.gameObject.SetActive(false);

        switch (num)
        {
            case 1:
                tut1.gameObject.SetActive(true);
                break;
            case 2:
                tut2.gameObject.SetActive(true);
                break;
            case 3:
                tut3.gameObject.SetActive(true);
                break;
            case 4:
                tut4.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }
}
