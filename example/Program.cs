// The start: builds the scene, loads it and reads commands from standard input until the input ends or the
// game quits, doing Unity's part: button presses, touches and keys for a frame, contacts, the ad SDK's
// messages and frames of game time. PlayerPrefs are kept in PlayerPrefs.txt in the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    /// <summary>
    /// Method names that the `click` command may send to the GameManager's object; any other name
    /// skips this case and is reported as unknown.
    /// </summary>
    static readonly string[] buttons =
    {
        "menu", "playClicked", "rulesClicked", "rulesNextClicked", "rulesBackClicked", "soundTrigger",
        "RateApp", "LaterRate", "ifYes", "ifNo", "exitClicked"
    };

    /// <summary>
    /// birdBelow holds whether the bird was under the bottom wall after the previous frame, so the
    /// wall's contact is sent once per crossing; quit is set by Application.quitting and ends the
    /// input loop.
    /// </summary>
    static bool birdBelow, quit;

    public static void Main()
    {
        // Saved values are read before the scene is built, so the game's components see them when
        // it starts; Save after the loop keeps what the last command changed.
        PlayerPrefs.Open("PlayerPrefs.txt");
        Run(Console.In);
        PlayerPrefs.Save();
    }

    public static void Run(TextReader input)
    {
        Start();
        string line;
        // Stops at end of input, or as soon as a command has made the game quit, even if more
        // lines follow.
        while (!quit && (line = input.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    // A new start of the game: the scene built, loaded and its first frame run.
    public static void Start()
    {
        SceneManager.Clear();
        quit = birdBelow = false;
        // A new handler is added on each Start, and it only sets the flag that Run checks.
        Application.quitting += () => quit = true;
        BuildScene();
        SceneManager.LoadScene();
        Frame();
    }

    public static void Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless and a blank line does
        // nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // A missing second word becomes "", which fails every guarded case below and lands in
        // default.
        string command = words[0], name = words.ElementAtOrDefault(1) ?? "";
        switch (command)
        {
            case "click" when buttons.Contains(name):
                game.gameObject.SendMessage(name, null);
                break;
            case "tap" when name == "left" || name == "right":
                // A touch at a quarter or three quarters of the screen's width, at mid height:
                // with the 1080 by 1920 screen from BuildScene, that is (270, 960) or (810, 960);
                // the Frame that follows is the one that sees it.
                Input.Touch(new Vector3(Screen.width * (name == "left" ? 0.25f : 0.75f), Screen.height / 2f, 0));
                Frame();
                break;
            case "key" when Enum.TryParse(name, out KeyCode key):
                Input.Press(key);
                Frame();
                break;
            case "hit":
                // The active collider with that tag nearest to the bird, by distance between
                // positions; with none, FirstOrDefault gives null, which tests false.
                Collider target = Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.tag == name)
                    .OrderBy(c => Vector3.Magnitude(c.transform.position - player.transform.position)).FirstOrDefault();
                if (target) player.gameObject.SendMessage("OnTriggerEnter", target);
                else Console.WriteLine("nothing active is tagged " + name);
                break;
            case "sdk":
                adSdk.SendMessage(name, words.ElementAtOrDefault(2) ?? "");
                break;
            // The frame count is seconds divided by the fixed 0.02 s step and rounded, so "wait 1"
            // runs 50 frames; a negative time runs none.
            case "wait" when float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Frame();
                break;
            case "show":
                Show();
                break;
            default:
                // A guarded case whose guard failed also ends here, e.g. "tap up" or "key Space".
                Console.WriteLine("unknown: " + (command + " " + name).Trim());
                break;
        }
    }

    // A frame, then the bottom wall's contacts: the bird passing below it, obstacles that fall below it.
    static void Frame()
    {
        SceneManager.Frame();
        // The wall is a child of the camera, so its height is read again after each frame.
        float floor = wallDown.transform.position.y;
        bool below = player.transform.position.y < floor;
        // Sent only on the frame the bird goes from above to below; while it stays below nothing
        // more is sent, and rising above again resets the check.
        if (below && !birdBelow) player.gameObject.SendMessage("OnTriggerEnter", wallDown);
        birdBelow = below;
        // FindObjectsOfType gives only active objects, so each obstacle below the wall is told
        // again on every frame that it stays active there.
        foreach (disableObstacles obstacle in Object.FindObjectsOfType(typeof(disableObstacles)))
        {
            if (obstacle.transform.position.y < floor) obstacle.gameObject.SendMessage("OnTriggerExit", wallDown);
        }
    }

    static void Show()
    {
        Rigidbody body = player.GetComponent<Rigidbody>();
        Transform bird = player.transform;
        GameObject[] panels = { game.firstStartPanel, game.menuPanel, game.gameOverPanel, game.gamePanel, game.rulesPanel, game.rateGamePanel, game.continueGamePanel };
        // Only active copies are found, since the prefabs are kept inactive; copies keep the
        // prefab's name plus "(Clone)", which is why the counts below match on the start of the
        // name.
        List<string> obstacles = Object.FindObjectsOfType(typeof(disableObstacles)).Select(o => ((Component)o).gameObject.name).ToList();
        coin gem = Object.FindObjectOfType<coin>();
        Mesh mesh = lightMesh.sharedMesh;
        Print("state", game.gameState);
        Print("panels", string.Join(" ", panels.Where(p => p.activeSelf).Select(p => p.name)));
        Print("score", game.scoreText.text);
        Print("game over score", game.gameOverScoreText.text);
        Print("best score", game.gameOverHiScoreText.text);
        Print("timer", timer.textTimer.text);
        Print("rings", Number(timer.timerRing.fillAmount) + " " + Number(timer.timerContRing.fillAmount));
        Print("bird", Number(bird.position.x) + " " + Number(bird.position.y));
        Print("velocity", Number(body.velocity.x) + " " + Number(body.velocity.y));
        Print("frozen", body.isKinematic ? "yes" : "no");
        Print("facing", player.bird.flipX ? "right" : "left");
        Print("visible", player.gameObject.activeInHierarchy && player.bird.enabled && player.cube.GetComponent<MeshRenderer>().enabled ? "yes" : "no");
        Print("camera", Number(view.transform.position.x) + " " + Number(view.transform.position.y));
        Print("sky", view.Sun.sprite.name + " " + view.Gradient.sprite.name);
        Print("blocks", obstacles.Count(n => n.StartsWith("BlockRow")));
        Print("small blocks", obstacles.Count(n => n.StartsWith("SmallBlock")));
        Print("gems", obstacles.Count(n => n.StartsWith("Gem")));
        Print("sound icon", game.soundOn.activeSelf ? "on" : "off");
        Print("music", sound.musicSource.isPlaying ? "playing" : "stopped");
        Image[] pages = { game.tut1, game.tut2, game.tut3, game.tut4 };
        Print("tutorial", string.Join(" ", pages.Where(p => p.gameObject.activeSelf).Select(p => p.gameObject.name)));
        Print("mini tutorial", game.miniTut.gameObject.activeSelf ? "shown" : "hidden");
        Print("rules buttons", game.tutBackButton.text + " " + game.tutNextButton.text);
        // Every three indices of the triangle list make one triangle.
        Print("light mesh", mesh == null ? "none" : mesh.vertices.Length + " vertices " + mesh.triangles.Length / 3 + " triangles");
        Print("menu bird", Number(menuBird.bird.transform.localPosition.y));
        Print("clouds", string.Join(" ", new[] { menuBird.cloud1, menuBird.cloud2, menuBird.cloud3 }.Select(c => Number(c.transform.localPosition.x))));
        // The angle about y from the rotation, in degrees: 2·atan2(y, w), brought into 0 to 360; a
        // turn of 90° about y, stored as (0, 0.707, 0, 0.707), gives 90.00.
        Print("gem spin", gem ? Number((2 * MathF.Atan2(gem.transform.localRotation.y, gem.transform.localRotation.w) * 180 / MathF.PI + 360) % 360) : "none");
        Print("ads", "video " + AdSDK.stateVideo + " interstitial " + AdSDK.stateInterstitial + " NOADS " + (PlayerPrefs.HasKey("NOADS") ? "on" : "off"));
    }

    static void Print(string key, object value) => Console.WriteLine(key + ": " + value);

    /// <summary>
    /// Two decimals with a dot, whatever the machine's culture.
    /// </summary>
    static string Number(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
}
