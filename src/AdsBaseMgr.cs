using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the ad network managers: keeps the listener that hears whether an ad was watched.
/// </summary>
public class AdsBaseMgr : MonoBehaviour
{
    protected onCompleteViewAds m_CompleteAds;

    /// <summary>
    /// Safe to call repeatedly; the event object is created only once.
    /// </summary>
    protected void Init()
    {
        if (m_CompleteAds == null)
            m_CompleteAds = new onCompleteViewAds();
    }

    /// <summary>
    /// The listeners are replaced, so only the latest caller is told the result.
    /// </summary>
    public virtual void ShowAds(UnityAction<bool> complete)
    {
        Init();
        m_CompleteAds.RemoveAllListeners();
        m_CompleteAds.AddListener(complete);
    }
}
