/*
 * Serializable data for a server response that holds a number string and an array of result
 * entries, each with a player, level, time and fail flag.
 */
using System;

[Serializable]
public class NetworkData
{
    public string number;
    public NetworkDataInfo[] results;
}

[Serializable]
public class NetworkDataInfo
{
    public string _id;
    public int time;
    public string level;
    public bool isFail;
    public string owner;
    public string number;
    public string countryCode;
    public string nickname;
    public string url;
    public int __v;
}
