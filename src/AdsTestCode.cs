/*
 * Test component that calls AdsMgr.Inst for video, banner and interstitial ads through public
 * parameterless methods and shows the results in three Text fields. Each completed reward adds one
 * to a gem counter that is displayed on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsTestCode : MonoBehaviour
{
    [SerializeField]
    Text m_text;

    [SerializeField]
    Text m_textCheckVedio;

    [SerializeField]
    Text m_textCheckPop;


    /// <summary>
    /// Goes up only when a reward reports true, so timeouts and failures leave the count unchanged.
    /// </summary>
    int nGem = 0;


    void Awake()
    {
    }

    public void PressInit()
    {
        AdsMgr.Inst.InitVideoAds();
    }

    public void PressShowBannerAds()
    {
        AdsMgr.Inst.ShowBannerAds();
    }

    public void PressHideBannerAds()
    {
        AdsMgr.Inst.HideBannerAds();
    }

    public void PressShowVedioAds()
    {
        // Passes a null start callback, which the two-argument ShowVideo allows.
        AdsMgr.Inst.ShowVideo(OnReward, null);
    }

    void OnReward(bool isComplete)
    {
        Debug.Log("onRweard : " + isComplete.ToString());
        if (isComplete)
        {
            nGem++;
            m_text.text = "Gem  : " + nGem.ToString();
        }
    }

    public void PressShowPopupAds()
    {
        AdsMgr.Inst.ShowPopAds();
    }

    public void PressCheckReadyVedio()
    {
        m_textCheckVedio.text = "VedioAds Check : " + AdsMgr.Inst.IsReadyVedioAds().ToString();
    }


    public void PressCheckReadyPoupAds()
    {
        m_textCheckPop.text = "PopupAds Check : " + AdsMgr.Inst.IsReadyPopupAds().ToString();
    }


}
