using UnityEngine.Events;

/// <summary>
/// Tells whether a video ad was watched to the end (true) or not (false).
/// </summary>
public class onCompleteViewAds : UnityEvent<bool> { }
