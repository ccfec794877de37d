/*
 * Serializable records of a player's social account IDs; SocialInfoHR wraps one under HR.
 */
using System;

[Serializable]
public class SocialInfoHR
{
    public SocialInfo HR; 
}


[Serializable]
public class SocialInfo
{
    public string facebookId;
    public string gameCenterId;
    public string googlePlusId;
}
