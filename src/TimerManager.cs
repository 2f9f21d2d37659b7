/*
 * Drives two countdown rings from FixedUpdate. While gameManager is in the continueGame state,
 * only the continue ring runs, and it calls ifNo once it empties. Otherwise the main ring builds
 * up elapsed time, shows the whole seconds left and calls gameOver when it runs out. resetTimer
 * refills both rings and leaves the main timer frozen until unfreezeTimer is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerManager : ManagerBase {
    public Image timerRing;
    public Image timerContRing;
    public Text textTimer;
    private float ringTimer;
    public float ringTimerInterval = 20f;
    public float ringTimerContInterval = 1f;
    public float ringContTimer;
    private float turnTimer;
    private float turnTimerInterval = 1f;
    private bool isFrozen;
    int secondsLeft;

    void Start() {
        resetTimer();
    }

    public void resetTimer() {
        timerRing.fillAmount = 1f;
        timerContRing.fillAmount = 1f;
        ringTimer = 0f;
        ringContTimer = 0f;

        isFrozen = true;


        textTimer.text = "20";
    }

    public void freezeTimer() {
        isFrozen = true;
    }

    public void unfreezeTimer() {
        isFrozen = false;
    }

    public void addTime(float seconds) {
        // Time is added by lowering the elapsed count, clamped at 0 so the ring never overfills;
        // for example, 5 elapsed minus 8 gives 0.
        ringTimer -= seconds;
        if (ringTimer < 0f)
            ringTimer = 0f;
    }

    void FixedUpdate() {

        if (gameManager.gameState == GameManager.GameState.continueGame) {
            // Dividing by 2 runs the timer at half real speed, so the continue interval of 1 lasts
            // about 2 seconds.
            ringContTimer += Time.deltaTime / 2f;
            if (ringContTimer > ringTimerContInterval) {
                gameManager.ifNo();
                ringContTimer = 0f;
            }
            timerContRing.fillAmount = 1f - ringContTimer / ringTimerContInterval;
            return;
        } else {
            if (isFrozen) {
                return;
            }

            // The integer cast drops the fraction, so 3.7 elapsed shows as 17.
            secondsLeft = 20 - (int)ringTimer;
            if (secondsLeft < 0)//sometimes secondsLeft shown as -1
                secondsLeft = 0;
            textTimer.text = "" + secondsLeft;

            ringTimer += Time.deltaTime / 2f;

            // Elapsed time is reset before gameOver, so the ring starts full if play resumes; the
            // default interval of 20 lasts about 40 real seconds.
            if (ringTimer > ringTimerInterval) {
                ringTimer = 0f;
                gameManager.gameOver();
            }

            timerRing.fillAmount = 1f - ringTimer / ringTimerInterval;
        }
    }

}
