/*
 * Serializable pair of a reward position and its points.
 */
using System;

[Serializable]
public class NetworkRewardsInfo
{
    public int position;
    public int points;
}
