/*
 * Bridges the game to an Android-side SDKProxy Java class. Each static helper builds the class
 * name from packagePath, looks it up with AndroidJavaClass and calls a static method on it,
 * usually passing the current Unity activity first. A single instance is kept across scene loads.
 * It owns PlayerPrefs-backed counters and the no-ads flag, and its public string-taking methods
 * turn numeric codes into the shared stateVideo and stateInterstitial fields. Awake must run
 * before the helpers are used, since they read packagePath and most of them read instance; Start
 * then counts the launch and may send a conversion.
 */
using System;

using UnityEngine;

public class AdSDK : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; every helper that reads AdSDK.instance throws a
	/// NullReferenceException if it is called before then.
	/// </summary>
	public static AdSDK instance = null;
	/// <summary>
	/// Written only by VideoStateUpdate, as stateInterstitial is only by InterstitialStateUpdate.
	/// </summary>
	public static STATE stateVideo;
	public static STATE stateInterstitial;

    public enum STATE { Idle, Loading, Ready, Fail, Dismiss }

    /// <summary>
    /// Launch counter stored in PlayerPrefs under "conversions", 0 when absent; Start reads it and
    /// increments it once per launch.
    /// </summary>
    public int conversions
    {
        get { return PlayerPrefs.GetInt("conversions", 0); }
        set { PlayerPrefs.SetInt("conversions", value); }
    }

    public int session
    {
        get { return PlayerPrefs.GetInt("session", 1); }
        set { PlayerPrefs.SetInt("session", value); }
    }

    /// <summary>
    /// Reads the static currentActivity field of Unity's UnityPlayer Java class, and fetches it
    /// afresh on every proxy call.
    /// </summary>
    public AndroidJavaObject getCurrentActivity()
    {
      return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    }

	public static void SendConversion() {
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        SDKProxy.CallStatic("SendConversion", AdSDK.instance.getCurrentActivity());
	}

	public static void SetNoADSTrue()
    {
        instance.noADS = true;
    }

    /// <summary>
    /// The flag is only the presence of the NOADS key, so the stored number does not matter.
    /// Assigning false writes nothing and leaves an existing key in place, so once set the flag
    /// stays set.
    /// </summary>
    public bool noADS
    {
        get
        {
            return PlayerPrefs.HasKey("NOADS");
        }
        set
        {
            Debug.Log(value);
            if(value == true)
            {
                PlayerPrefs.SetInt("NOADS",1);
            }      
        }
    }

    public static void PreloadVideoAd() {
        Debug.LogWarning("AdSDK\n\tPreloadVideoAd()");     
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        SDKProxy.CallStatic("PreloadVideoAd", AdSDK.instance.getCurrentActivity());
	}

    public static void SetSideBannerVisible(bool visible) {
        Debug.LogWarning("AdSDK\n\tSetSideBannerVisible(): "+visible);
        // Only this method and the two interstitial helpers check noADS; video ad calls and event
        // calls go through regardless.
        if (AdSDK.instance.noADS) { Debug.Log("WARNING NOADS ENABLED"); return; }
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
		SDKProxy.CallStatic("SetSideBannerVisible", AdSDK.instance.getCurrentActivity(), visible);
    }

    public static float GetWidthSideBanner()
    {
        Debug.LogWarning("AdSDK\n\tGetWidthSideBanner()");
		AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        // Returns whatever the Java method getHeightPX returns for the current activity.
        return SDKProxy.CallStatic<float>("getHeightPX", AdSDK.instance.getCurrentActivity());

    }

    public static void ShowVideoAd() {
        Debug.LogWarning("AdSDK\n\tShowVideoAd()");
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
		SDKProxy.CallStatic("ShowVideoAd", AdSDK.instance.getCurrentActivity());
	}

	public static void SendCrash(string message, string stackTrace) {
		// Writes only to the Unity log at Log level and makes no Java call.
		Debug.Log(string.Concat("SendCrash\n", message, "\n\t", stackTrace));
	}

    public static void PreloadInterstitialAd() {
        Debug.LogWarning("AdSDK\n\tPreloadInterstitialAd()");
		if (AdSDK.instance.noADS) { Debug.Log("WARNING NOADS ENABLED"); return; }

        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        SDKProxy.CallStatic("PreloadInterstitialAd", AdSDK.instance.getCurrentActivity());
    }

    public static void ShowInterstitialAd() {
        Debug.LogWarning("AdSDK\n\tShowInterstitialAd()");
		if (AdSDK.instance.noADS) { Debug.Log("WARNING NOADS ENABLED"); return; }

        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        SDKProxy.CallStatic("ShowInterstitialAd", AdSDK.instance.getCurrentActivity());
    }

    public static void SendEventMap(string eventName, params string[] valueMap) {
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        SDKProxy.CallStatic("SendEventMap", AdSDK.instance.getCurrentActivity(), eventName, valueMap);
    }

    public static void SendEvent(string someEvent) {
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        SDKProxy.CallStatic("SendEvent", AdSDK.instance.getCurrentActivity(), someEvent);
	}

	public static void SendPayment( string productName, string productID, int quantity, double price, string currency, string transactionID) {
		Debug.Log("SendPayment\nproductName: " + productName + "\nproductID: " + productID + "\nquantity: " + quantity + "\nprice: " + price + "\ncurrency: " + currency + "\ntransactionID: " + transactionID);
        AndroidJavaClass SDKProxy = new AndroidJavaClass(packagePath + ".SDKProxy");
        // No activity is passed here; the six arguments go straight to the Java method in this
        // order.
        SDKProxy.CallStatic("SendPayment", productName, productID, quantity, price, currency, transactionID);
	}

    /// <summary>
    /// Assigned "com" in Awake, which makes the looked-up Java class "com.SDKProxy".
    /// </summary>
    public static string packagePath;

    public static bool forWatch;

    /// <summary>
    /// Non-numeric text fails the parse, leaves stateVideo unchanged and logs nothing. Codes 0 to 4
    /// follow the STATE order, and any other number falls back to Idle: "3" gives Fail and "9"
    /// gives Idle.
    /// </summary>
    public void VideoStateUpdate(string state)
    {
        int id = 0;

        if (Int32.TryParse(state, out id))
        {
            switch(id)
            {
                case 0:
                    stateVideo = STATE.Idle;
                    break;
                case 1:
                    stateVideo = STATE.Loading;
                    break;
                case 2:
                    stateVideo = STATE.Ready;
                    break;
                case 3:                    
                    stateVideo = STATE.Fail;             
                    break;
                case 4:
                    stateVideo = STATE.Dismiss;
                    break;
                default:
                    stateVideo = STATE.Idle;
                    break;
            }

            Debug.Log("AdSDK" + "\nvideoState: " + stateVideo);
        }
    }

    /// <summary>
    /// Uses the same mapping as VideoStateUpdate but writes stateInterstitial.
    /// </summary>
    public void InterstitialStateUpdate(string state)
    {
        int id = 0;

        if (Int32.TryParse(state, out id))
        {
            switch (id)
            {
                case 0:
                    stateInterstitial = STATE.Idle;
                    break;
                case 1:
                    stateInterstitial = STATE.Loading;
                    break;
                case 2:
                    stateInterstitial = STATE.Ready;
                    break;
                case 3:
                    stateInterstitial = STATE.Fail;
                    break;
                case 4:
                    stateInterstitial = STATE.Dismiss;
                    break;
                default:
                    stateInterstitial = STATE.Idle;
                    break;
            }

            Debug.Log("AdSDK" + "\ninterstitialState: " + stateInterstitial);
        }
    }

    /// <summary>
    /// Logs the message, then clears forWatch through OnVideoFinished.
    /// </summary>
    public void OnDismissVideo(string msg)
    {                
        Debug.Log("AdSDK\nOnDismissVideo: " + msg);

        OnVideoFinished();
    }

    void OnVideoFinished() {
		if (forWatch) {
			forWatch = false;
		}
	}
	/// <summary>
	/// Sets packagePath before the singleton check, so a duplicate that is about to be destroyed
	/// still rewrites it.
	/// </summary>
	void Awake()  {
        packagePath = "com";

        // A second AdSDK, such as one from reloading a scene that holds this object, destroys its
        // own GameObject, so instance keeps pointing at the first.
        if (instance) {
			Destroy(gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
	
	void Start() {
		Init(false);

        // Reset to 1 on every launch rather than accumulated.
        session = 1;
        // Tests the count before incrementing it. A stored 2 gives 3 % 3 == 0, so it sends and
        // then stores 3; stored values of 0, 1, 3 or 4 do not send. A conversion therefore goes
        // out on the 3rd, 6th, 9th and later launches.
        if ((conversions+1) % 3 == 0 && conversions != 0)
        {
            SendConversion();
        }
        conversions++;
	}

	void Init(bool debug = false) {
	}
	
	void OnApplicationQuit() {
	}
	
	void OnApplicationPause(bool pauseStatus) {
	}

    
}
