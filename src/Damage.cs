/*
 * Describes one hit: its amount, kind, where it landed, its direction and how long it lasts. The
 * remaining life starts at the duration, and each PerStep call subtracts elapsed time until
 * isFinished turns true.
 */
using System;
using UnityEngine;

[Serializable]
public class Damage
{
    [SerializeField]
    private Damage.DamageType type;
    [SerializeField]
    private float damageValue;
    [SerializeField]
    private float duration;
    private Vector2 position;
    private Vector2 direction;
    private float lifeTime;

    public Damage(float damageValue, Damage.DamageType type, Vector2 position, Vector2 direction, float duration)
    {
        this.damageValue = damageValue;
        this.type = type;
        this.position = position;
        this.direction = direction;
        // Clamp keeps both values at least float.Epsilon. A duration of 0 or less becomes
        // float.Epsilon, so that hit already counts as finished.
        this.lifeTime = this.duration = Mathf.Clamp(duration, float.Epsilon, duration);
    }
    private Damage()
    {
    }
    public Damage.DamageType Type
    {
        get => this.type;
    }

    public Vector2 Position
    {
        get => this.position;
    }

    public Vector2 Direction
    {
        get => this.direction;
    }

    public float DamageValue
    {
        get => this.damageValue;
    }

    public float Duration
    {
        get => this.duration;
    }

    public float LifeTime
    {
        get => this.lifeTime;
    }

    public bool isFinished
    {
        get => this.lifeTime <= float.Epsilon;
    }
    /// <summary>
    /// The default duration of float.Epsilon makes a one-shot hit that reports isFinished at once.
    /// </summary>
    public static Damage Create(float damageValue, Damage.DamageType type, Vector2 position, Vector2 direction, float duration = float.Epsilon)
    {
        return new Damage(damageValue, type, position, direction, duration);
    }
    public void PerStep(float deltaTime)
    {
        // Once finished, the countdown stops. A step larger than the remaining time can still
        // leave lifeTime slightly negative, e.g. 0.5 - 0.6 = -0.1.
        if (!this.isFinished)
        {
            this.lifeTime -= deltaTime;
        }
    }

    public enum DamageType
    {
        Beat,
        Cut,
        Fire,
        Explode
    }
}
