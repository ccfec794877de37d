/*
 * Serializable pair of a league number and its points.
 */
using System;

[Serializable]
public class NetworkLeagueInfo
{
    public int league;
    public int points;   
}
