/*
 * Runs a sample rewarded-ad screen: it exposes a status text and three buttons, switches scenes by
 * name, and reports ad events through string handlers that pass a tagged message to Log.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RewardAdsScene : MonoBehaviour {
	[Header("Text:")]
	public Text status;

	[Header("Buttons:")]
	public Button loadAdsButton;
	public Button showAdsButton;
	public Button backFrontButton;

    private const string KRewardUnitIDForAndroid = "YOUR_ANDROID_REWARD_UNIT_ID";
    private const string KRewardIDForAndroid = "YOUR_ANDROID_REWARD_ID";
    private const string KRewardUnitIDForiOS = "YOUR_IOS_REWARD_UNIT_ID";
    private const string KRewardIDForiOS = "YOUR_IOS_REWARD_ID";

	void addAdEventListenForiOS() {
	}

	void removeAdEventListenForiOS() {
	}

	// Use this for initialization
	void Start () {
		// Gives this GameObject a fixed name at start, replacing the name set in the scene.
		this.name = "rewardwallBridge";

	}
		
	public void LoadAds () {
		string unitId = null;
		unitId = KRewardUnitIDForAndroid;

	}

	public void ShowAds () {
		string unitId = null;
        string customRewardID = null;

		unitId = KRewardUnitIDForAndroid;
		customRewardID = KRewardIDForAndroid;

	}

	/// <summary>
	/// The scene must be in the build settings for LoadScene to find it by name.
	/// </summary>
	public void NextScene (string sceneName) {
		SceneManager.LoadScene (sceneName);
	}

	/// <summary>
	/// Overwrites the status text, so only the latest message shows; status must be assigned, since
	/// it is written without a null check.
	/// </summary>
	void Log (string s) {
		s = "RewardAdsScene Log==============:  "+s;
		status.text = s;
		Debug.Log(s);
	}

	void onVideoLoadSuccess (string message) {
		Log ("RewardWallLoadSuccess:" + message);
	}

	void onShowFail (string errorMessage) {
        Log("RewardWallShowFail:" + errorMessage);
	}

	void onVideoLoadFail (string message) {
		Log ("RewardWallVideoLoadFail:" + message);
	}
	void onAdShow(string message) {
		Log ("RewardWallAdShow:" + message);
	}

	void onAdClose (string message) {
      
	}

	void onVideoAdClicked(string unitId) {
		Log ("RewardWallAdDidClick,unitId:" + unitId);
	}

}
