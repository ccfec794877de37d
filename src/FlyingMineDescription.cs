using UnityEngine;

/// <summary>
/// Mine settings read and written with JsonUtility.
/// </summary>
[System.Serializable]
public class MineBaseDescription
{
    public float triggerAreaRadius;
    public float explosionAreaRadius;
    public float explosionForce;
    public float explosionDamage;
}

/// <summary>
/// Lifetime counts seconds after activation. Init reads speedCurve's keys, so the curve needs at
/// least one.
/// </summary>
[System.Serializable]
public class FlyingMineDescription : MineBaseDescription
{
    /// <summary>
    /// Lifetime of flying mine
    /// </summary>
    public float lifetime;

    /// <summary>
    /// Speed of flying mine
    /// </summary>
    public float speed;

    /// <summary>
    /// Curve for flying mine
    /// </summary>
    public AnimationCurve speedCurve;
}
