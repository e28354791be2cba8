/*
 * A serializable struct that pairs a message string with an untyped list of friends.
 */
using System.Collections.Generic;

[System.Serializable]
public struct stFBFriendsInfo
{
    public string _strMsg;
    public List<object> _friends;
}
