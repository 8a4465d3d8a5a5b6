using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;

using GoogleMobileAds.Api;

public class MainMenuScript : SoundSource {
    public static InterstitialAd interstitial;
    public static BannerView bottomBannerView;
    public static BannerView topBannerView;

	string touched;
	RandomMusicPlayer musicPlayer;
	bool showButtons;
	Animator splashAnimator;
    public static bool showAd = true;
    static bool showSplash = true;
    public static bool veryFirstCallInApp = true;

	void Start () {
        if (showSplash)
        {
            splashAnimator = GetComponentInChildren<SplashScript>().GetComponent<Animator>();
            GameData.initializeDatas();
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        }
        else
        {
            GetComponentInChildren<SplashScript>().GetComponent<Animator>().enabled = false;
            GetComponentInChildren<SplashScript>().transform.position = new Vector3(-20, 0, -15);
        }
        veryFirstCallInApp = false;
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicsQuality", GraphicsSettings.DEFAULT_GRAPHICS_QUALITY));
		addToMenuSources ();
		GeneralData.Scenes = new Stack ();
		musicPlayer = (RandomMusicPlayer)GameObject.FindGameObjectWithTag ("Music Player").GetComponent<MonoBehaviour>();
		audioSource = GetComponent<AudioSource> ();
		showButtons = false;
	}

    public static void RequestBanner()
    {
        #if UNITY_ANDROID
        string adUnitId = "YOUR_ANDROID_BANNER_AD_UNIT_ID";
#else
        string adUnitId = "unexpected_platform";
#endif
        // Create a 320x50 banner at the bottom of the screen.
        bottomBannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        bottomBannerView.LoadAd(request);
        topBannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        AdRequest request1 = new AdRequest.Builder().Build();
        // Load the banner with the request.
        topBannerView.LoadAd(request1);
        bottomBannerView.Hide();
    }

    public static void RequestInterstitial()
    {
        #if UNITY_ANDROID
            string adUnitId = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID";
        #elif UNITY_IPHONE
            string adUnitId = "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID";
        #else
            string adUnitId = "unexpected_platform";
        #endif
        // Initialize an InterstitialAd; the one it replaces is released first.
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitId);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

	void OnDestroy(){
		removeFromMenuSources ();
	}

	void Update () {
        if (!showButtons) {
            if(musicPlayer.GetComponent<AudioSource>().isPlaying){
                if (showSplash)
                {
                    RequestBanner();
                    splashAnimator.SetTrigger("StartSplash");
                    showSplash = false;
                    RequestInterstitial();
                }
                GetComponentInChildren<SplashScript>().GetComponent<BoxCollider2D>().enabled = false;
                GameObject[] buttons = GameObject.FindGameObjectsWithTag("Buttons");
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].transform.position = new Vector3(buttons[i].transform.position.x, buttons[i].transform.position.y, -1);
                }
                showButtons = true;
            }
		} else {
			if (Application.platform == RuntimePlatform.Android) {
				if (Input.touchCount > 0) {
					if (Input.GetTouch (0).phase == TouchPhase.Began)
						CheckTouch (Input.GetTouch (0).position, "began");
					else if (Input.GetTouch (0).phase == TouchPhase.Ended)
						CheckTouch (Input.GetTouch (0).position, "ended");
				}
			} 
			if(Application.platform == RuntimePlatform.WindowsEditor){
				if(Input.GetMouseButtonDown(0)){
					CheckTouch(Input.mousePosition,"began");
				}
				if(Input.GetMouseButtonUp(0)){
					CheckTouch(Input.mousePosition,"ended");
				}
			}
		}
	}

	void CheckTouch(Vector2 pos, string phase){
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2 (wp.x, wp.y);
		Collider2D hitCollider = Physics2D.OverlapPoint(touchPos);
		if(hitCollider != null && phase == "began"){
			audioSource.Play ();
			touched = hitCollider.gameObject.name;
			print (touched); 
		}
		if(hitCollider != null && hitCollider.gameObject.name == touched && phase == "ended"){
			GeneralData.Scenes.Push (SceneManager.GetActiveScene ().name);
			switch(touched){
			case "SinglePlayerButton":
				SceneManager.LoadScene ("SinglePlayer");
				break;
			case "MultiPlayerButton":
				SceneManager.LoadScene ("Multiplayer");
				break;
			case "PowerStoreButton":
				SceneManager.LoadScene ("PowerStore");
                break;

            case "TeamSettingsButton":
				SceneManager.LoadScene ("TeamSettings");
				break;
			case "SettingsButton":
				SceneManager.LoadScene ("Settings");
				break;
			default: 
				break;
			}
		}
	}
}
