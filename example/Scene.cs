// The scene that Unity would load, in its plainest form: each object that the game's components name, with the
// fields that they read. Art is blank: sprites and clips are named and empty.
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static GameManager game;
    static PlayerManager player;
    static SoundManager sound;
    static TimerManager timer;
    static CameraManager view;
    static BirdFly menuBird;
    static MeshFilter lightMesh;
    static GameObject adSdk;
    static Collider wallDown;

    static void BuildScene()
    {
        // Set first: the tap command reads it, and so does Camera.ViewportToWorldPoint; with
        // orthographicSize 10 the view is 20 units high and 20 × 1080 / 1920 = 11.25 wide.
        Screen.width = 1080;
        Screen.height = 1920;

        game = new GameObject("GameManager").AddComponent<GameManager>();
        // The row itself has no collider; its two child pieces at x −7 and 7 are each 10 wide and
        // 1 high, so they span −12 to −2 and 2 to 12 and leave a gap from −2 to 2.
        game.BlockGO = Obstacle("BlockRow", null, null);
        Piece(Child("Left", game.BlockGO, -7, 0), "Block", Box(5, 0.5f));
        Piece(Child("Right", game.BlockGO, 7, 0), "Block", Box(5, 0.5f));
        // A 1 by 1 square, one piece.
        game.SmallBlockGO = Obstacle("SmallBlock", "Block", Box(0.5f, 0.5f));
        // A diamond whose corners lie 0.5 from its centre.
        game.GemGO = Obstacle("Gem", "Gem", new[] { new Vector2(0, 0.5f), new Vector2(0.5f, 0), new Vector2(0, -0.5f), new Vector2(-0.5f, 0) });
        // Added after Obstacle has made the prefab inactive, so Show's FindObjectOfType<coin>
        // finds only active copies.
        game.GemGO.AddComponent<coin>();

        game.firstStartPanel = new GameObject("firstStartPanel");
        game.menuPanel = new GameObject("menuPanel");
        game.gameOverPanel = new GameObject("gameOverPanel");
        game.gamePanel = new GameObject("gamePanel");
        game.rulesPanel = new GameObject("rulesPanel");
        game.rateGamePanel = new GameObject("rateGamePanel");
        game.continueGamePanel = new GameObject("continueGamePanel");
        game.soundOn = Child("soundOn", game.menuPanel, 0, 0);
        game.soundOff = Child("soundOff", game.menuPanel, 0, 0);
        game.scoreText = Part<Text>("scoreText", game.gamePanel);
        game.miniTut = Part<Image>("miniTut", game.gamePanel);
        game.gameOverScoreText = Part<Text>("gameOverScoreText", game.gameOverPanel);
        game.gameOverHiScoreText = Part<Text>("gameOverHiScoreText", game.gameOverPanel);
        game.tut1 = Part<Image>("tut1", game.rulesPanel);
        game.tut2 = Part<Image>("tut2", game.rulesPanel);
        game.tut3 = Part<Image>("tut3", game.rulesPanel);
        game.tut4 = Part<Image>("tut4", game.rulesPanel);
        game.tutBackButton = Part<Text>("tutBackButton", game.rulesPanel);
        game.tutNextButton = Part<Text>("tutNextButton", game.rulesPanel);

        GameObject bird = new GameObject("Bird");
        bird.AddComponent<Rigidbody>();
        player = bird.AddComponent<PlayerManager>();
        player.JumpForce = 500;
        player.JumpForceLeft = -150;
        player.JumpForceRight = 150;
        player.cube = Child("Cube", bird, 0, 0);
        player.cube.AddComponent<MeshRenderer>();
        player.bird = Part<SpriteRenderer>("Sprite", bird);
        player.particleSystemCrash = new GameObject("CrashParticles");
        player.particleSystemGem = new GameObject("GemParticles");
        // Both particle objects start inactive.
        player.particleSystemCrash.SetActive(false);
        player.particleSystemGem.SetActive(false);
        game.playerBird = bird;

        GameObject camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        game.gameCamera = camera.AddComponent<Camera>();
        game.gameCamera.orthographicSize = 10;
        view = camera.AddComponent<CameraManager>();
        view.WallLeft = Child("WallLeft", camera, 0, 0).transform;
        view.WallRight = Child("WallRight", camera, 0, 0).transform;
        // Eleven units below the camera's centre, one unit beyond the lower edge of the 10-unit
        // half height, so it stays just out of view as the camera moves.
        view.WallDown = Child("WallDown", camera, 0, -11).transform;
        // The collider is what the `hit` command and Frame pass as the wall, and the tag lets `hit
        // WallDown` find it.
        wallDown = view.WallDown.gameObject.AddComponent<Collider>();
        view.WallDown.gameObject.tag = "WallDown";
        game.leftWall = view.WallLeft.gameObject;
        game.rightWall = view.WallRight.gameObject;
        view.Sun = Part<SpriteRenderer>("Sun", camera);
        view.Gradient = Part<SpriteRenderer>("Gradient", camera);
        for (int i = 1; i <= 7; i++)
        {
            // Needs CameraManager to have public fields sun1 to sun7 and gradient1 to gradient7:
            // GetField finds public fields only, and a missing one gives null here.
            typeof(CameraManager).GetField("sun" + i).SetValue(view, new Sprite { name = "sun" + i });
            typeof(CameraManager).GetField("gradient" + i).SetValue(view, new Sprite { name = "gradient" + i });
        }
        view.player = bird.transform;

        GameObject soundObject = new GameObject("SoundManager");
        sound = soundObject.AddComponent<SoundManager>();
        // Two sources on one object: sound effects go to audioSource and music to musicSource, and
        // Show reads only the second.
        sound.audioSource = soundObject.AddComponent<AudioSource>();
        sound.musicSource = soundObject.AddComponent<AudioSource>();
        sound.jumpSound = new AudioClip { name = "jump" };
        sound.shatterSound = new AudioClip { name = "shatter" };
        sound.gemCollectSound = new AudioClip { name = "gem" };
        sound.gameMusic = new AudioClip { name = "music" };

        // No reference is kept; the component lives only in the scene.
        new GameObject("ScoreManager").AddComponent<ScoreManager>();
        timer = new GameObject("TimerManager").AddComponent<TimerManager>();
        timer.timerRing = Part<Image>("timerRing", game.gamePanel);
        timer.textTimer = Part<Text>("textTimer", game.gamePanel);
        timer.timerContRing = Part<Image>("timerContRing", game.continueGamePanel);

        adSdk = new GameObject("AdSDK");
        adSdk.AddComponent<AdSDK>();
        new GameObject("CrashReporter").AddComponent<CrashReporter>();

        GameObject light = new GameObject("Light");
        lightMesh = light.AddComponent<MeshFilter>();
        // The light's mesh filter shares the light's object, which is where Show reads its mesh.
        light.AddComponent<dynLight>().player = bird.transform;

        menuBird = Part<BirdFly>("BirdFly", game.menuPanel);
        // The menu bird and clouds are placed in the menu panel's own units, hundreds apart,
        // unlike the world's few units.
        menuBird.bird = Child("MenuBird", menuBird.gameObject, 0, 200);
        menuBird.cloud1 = Child("Cloud1", menuBird.gameObject, -500, 700);
        menuBird.cloud2 = Child("Cloud2", menuBird.gameObject, 400, 500);
        menuBird.cloud3 = Child("Cloud3", menuBird.gameObject, 0, -400);
        menuBird.game = game.gamePanel;
    }

    // A prefab kept inactive: it switches itself off below the bottom wall; with points, it is one piece.
    static GameObject Obstacle(string name, string tag, Vector2[] points)
    {
        // disableObstacles goes on before the template is deactivated, and Object.Instantiate
        // copies activeSelf, so each copy starts inactive as well.
        GameObject template = new GameObject(name);
        template.AddComponent<disableObstacles>();
        // With no points, as for BlockRow, the template gets no tag or collider; its pieces are
        // its children.
        if (points != null) Piece(template, tag, points);
        template.SetActive(false);
        return template;
    }

    static void Piece(GameObject piece, string tag, Vector2[] points)
    {
        // The tag is what `hit` searches for; the Collider is what it finds, and the polygon holds
        // the outline.
        piece.tag = tag;
        piece.AddComponent<Collider>();
        piece.AddComponent<PolygonCollider2D>().points = points;
    }

    /// <summary>
    /// Corners counter-clockwise from bottom left; Box(5, 0.5f) is 10 wide and 1 high.
    /// </summary>
    static Vector2[] Box(float halfWidth, float halfHeight) => new[]
    {
        new Vector2(-halfWidth, -halfHeight), new Vector2(halfWidth, -halfHeight),
        new Vector2(halfWidth, halfHeight), new Vector2(-halfWidth, halfHeight)
    };

    static GameObject Child(string name, GameObject parent, float x, float y)
    {
        GameObject child = new GameObject(name);
        // SetParent with false keeps the local values, so the next line sets the offset from the
        // parent.
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>
    /// A child at the parent's origin carrying one new component of type T, returned.
    /// </summary>
    static T Part<T>(string name, GameObject parent) where T : Component, new() =>
        Child(name, parent, 0, 0).AddComponent<T>();
}
