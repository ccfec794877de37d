/*
 * Pushes and damages nearby 2D rigidbodies, using a radius, force and damage amount held in an
 * ExplodeDesc that can also be written to or read from JSON. Explode starts a coroutine that waits
 * for the next fixed update and finds colliders in the circle. It applies an impulse that falls
 * off with distance and passes a Fire damage to any CharacterPart it hits. The optional callback
 * runs last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplodeObject : MonoBehaviour
{
    [SerializeField]
    private ExplodeDesc explodeDesc;


    public ExplodeDesc ExplodeDescription
    {
        get { return explodeDesc; }
        set { explodeDesc = value; }
    }

    public virtual void Explode(Action callback = null)
    {
        StartCoroutine(ExplodeAction(callback));
    }

    public string GetSerializeExplode()
    {
        return JsonUtility.ToJson(explodeDesc);
    }

    public void DeserializeExplode(string jsonString)
    {
        explodeDesc = JsonUtility.FromJson<ExplodeDesc>(jsonString);
    }

    protected virtual IEnumerator ExplodeAction(Action callback)
    {
        yield return new WaitForFixedUpdate();

        // A radius of zero skips the blast entirely, but the callback still runs.
        if (ExplodeDescription.explosionRadius != 0)
        {
            Vector2 center = transform.position.ToVector2();
            Collider2D[] cols = Physics2D.OverlapCircleAll(center, ExplodeDescription.explosionRadius);
            for (int i = 0; i < cols.Length; i++)
            {
                Rigidbody2D rigidbody2D = cols[i].GetComponent<Rigidbody2D>();
                if (rigidbody2D != null)
                {
                    Vector2 otherPos = rigidbody2D.transform.position.ToVector2();
                    float dist = (Mathf.Abs(Vector2.Distance(otherPos, center)));
                    // Falloff is 1 at the centre and 0 at the edge. For example, with radius 4 a
                    // body 1 unit away gets 1 - 1/4 = 0.75 of explosionForce.
                    float epsilon = 1 - (dist / ExplodeDescription.explosionRadius);
                    Vector2 force = ((otherPos - center).normalized) * epsilon * ExplodeDescription.explosionForce;
                    rigidbody2D.AddForceAtPosition(force, center, ForceMode2D.Impulse);
                    CharacterPart characterPart = rigidbody2D.gameObject.GetComponent<CharacterPart>();
                    if (characterPart != null)
                    {
                        // Uses Create's default duration, so the damage is a one-shot hit. The
                        // impulse vector is passed as its direction.
                        characterPart.ApplyDamage(Damage.Create(ExplodeDescription.damage, Damage.DamageType.Fire, otherPos, force));
                    }
                }
            }
        }

        if (callback != null)
            callback();
    }

    [Serializable]
    public class ExplodeDesc
    {
        public float explosionRadius;
        public float explosionForce;
        public float damage;
    }
}
