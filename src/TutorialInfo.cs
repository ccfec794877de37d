/*
 * Serializable tutorial settings: level ID, opponent count and level type.
 */
using System;

[Serializable]
public class TutorialInfo
{
    public string tutorialLevelId;
    public int opponentsCount;
    public TutorialLevelType type;
}
