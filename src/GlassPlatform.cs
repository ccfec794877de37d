/*
 * Models a breakable glass platform built from tiled sprites whose length, durability and trigger
 * reactions come from a JSON-serialized description. ResizeBlock rebuilds the intact strip from an
 * edge sprite, cycled middle pieces and another edge sprite, fits the collider, and pre-creates
 * hidden broken shards along the same span. When the platform is destroyed, DestroyObject hides
 * the intact pieces and reveals those shards. Triggers can force destruction by dealing damage
 * equal to the full durability. Deserialize must set the length before rebuilding, because
 * ResizeBlock reads it from the description.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GlassPlatform : DestroyableObject, ITriggerable
{
    #region classes

    [Serializable]
    public class GlassBlockDescription
    {
        public float durability;
        public float length;

        public TriggerAction triggerEnterAction;
        public TriggerAction triggerExitAction;
    }

    #endregion

    #region enums

    public enum TriggerAction
    {
        None,
        Destroy
    }

    #endregion

    #region contants

    private const string PREFAB_NAME = "GlassPlatform";

    #endregion

    #region constant fields

    [SerializeField]
    private GlassBlockDescription description;

    [SerializeField]
    private tk2dSprite leftEdgePsrite;

    [SerializeField] 
    private tk2dSprite rightEdgeSprite;

    [SerializeField]
    private Transform piecesParent;

    [SerializeField]
    private Transform destroyedPiecesParent;

    [SerializeField]
    private tk2dSprite[] glassPiecesPrefabs;

    [SerializeField]
    private tk2dSprite[] glassDestroyedPiecesPrefabs;

    [SerializeField]
    private BoxCollider2D glassCollider;

    #endregion

    #region fields

    /// <summary>
    /// kuski stekla
    /// </summary>
    private List<GameObject> pieces = new List<GameObject>();

    /// <summary>
    /// kuski stekla
    /// </summary>
    private List<GameObject> destroyedPieces = new List<GameObject>();


    #endregion

    #region properties

    public override string PrefabName
    {
        get { return PREFAB_NAME; }
    }

    public override float Durability
    {
        get { 
            return description.durability; 
        }
        set {
            if (description.durability != value) {
                description.durability = value;
            }
        }
    }

    public float Length
    {
        get {
            return description.length;
        }
        set {
            if (description.length != value) {
                description.length = value;
                ResizeBlock();
            }
        }
    }

    public TriggerAction TriggerEnterAction
    {
        get { 
            return description.triggerEnterAction; 
        }

        set
        {
            if (description.triggerEnterAction != value) {
                description.triggerEnterAction = value;
            }
        }
    }


    public TriggerAction TriggerExitAction
    {
        get { 
            return description.triggerExitAction; 
        }

        set
        {
            if (description.triggerExitAction != value)
            {
                description.triggerExitAction = value;
            }
        }
    }

    #endregion

    #region methods

    public void TriggerEnter()
    {
        switch (TriggerEnterAction) {
            // The damage equals the whole Durability, so a Destroy action removes all durability
            // in one hit; None does nothing.
            case TriggerAction.Destroy: DealDamage(Durability, Vector3.zero); break;
        }
    }

    public void TriggerExit()
    {
        switch (TriggerExitAction) {
            case TriggerAction.Destroy: DealDamage(Durability, Vector3.zero); break;
        }
    }

    protected override void DestroyObject()
    {
        // The pieces list holds the edge sprites as well as the instantiated middle pieces, so
        // both edges are hidden too.
        for (int i = 0; i < pieces.Count; i++)
        {
            pieces[i].SetActive(false);
        }
        piecesParent.gameObject.SetActive(false);   
        // The break sound is placed at the current audio listener's transform, so it plays at the
        // listener rather than at the platform.
        SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("GlassPlatformBreake", SoundsManager.GetCurrentAudioListener().transform);
        for (int i = 0; i < destroyedPieces.Count; i++)
        {
            destroyedPieces[i].SetActive(true);
        }
    }

    private void ResizeBlock()
    {
        // Old pieces are removed before anything is rebuilt, so repeated resizes never stack
        // duplicate sprites.
        piecesParent.DestroyAllChildren();
        destroyedPiecesParent.DestroyAllChildren();
        pieces.Clear();
        destroyedPieces.Clear();

        // A negative length leaves both lists empty and keeps the collider from the previous
        // build.
        if (Length < 0) {
            return;
        }

        leftEdgePsrite.transform.localPosition = Vector3.zero;
        pieces.Add(leftEdgePsrite.gameObject);
        // The left edge is centred at 0, so curpos starts at its right boundary.
        float curpos = leftEdgePsrite.GetUntrimmedBounds().size.x * 0.5f;

        int nextSprite = 0;
        // The loop stops only once curpos reaches Length, so the last piece may run past Length.
        while (curpos < Length) {
            // Mathf.Repeat cycles through the prefabs in order; with 3 prefabs the indices go 0,
            // 1, 2, 0 and so on.
            var sprite = glassPiecesPrefabs[(int)Mathf.Repeat(nextSprite, glassPiecesPrefabs.Length)];
            var psprite = Instantiate(sprite);
            psprite.transform.parent = piecesParent;
            // Each piece is shifted by half its width so its left boundary sits at curpos.
            psprite.transform.localPosition = new Vector3(psprite.GetUntrimmedBounds().size.x * 0.5f + curpos, 0);
            psprite.transform.localRotation = Quaternion.identity;
            curpos += psprite.GetUntrimmedBounds().size.x;
            pieces.Add(psprite.gameObject);
            nextSprite++;
        }
        rightEdgeSprite.transform.localPosition = new Vector3(curpos + rightEdgeSprite.GetUntrimmedBounds().size.x * 0.5f, 0);
        pieces.Add(rightEdgeSprite.gameObject);
        // curpos becomes the full strip width. For example, a 0.4 left edge, three 1.0 pieces for
        // Length 2.5 and a 0.4 right edge give 0.2 + 3 + 0.4 + 0.2 = 3.8.
        curpos += rightEdgeSprite.GetUntrimmedBounds().size.x + leftEdgePsrite.GetUntrimmedBounds().size.x * 0.5f;

        glassCollider.size = new Vector2(curpos, leftEdgePsrite.GetUntrimmedBounds().size.y);
        // Using the example above, the offset 3.8 * 0.5 - 0.2 = 1.7 makes the collider span from
        // -0.2 to 3.6, the outer boundaries of the two edges.
        glassCollider.offset = new Vector2(curpos * 0.5f - leftEdgePsrite.GetUntrimmedBounds().size.x * 0.5f, 0);

        // Shards are laid from the full width back toward 0, and each step is a random 50% to 100%
        // of a shard's width, so neighbouring shards overlap by a random amount.
        while (curpos > 0) {
            var sprite = glassDestroyedPiecesPrefabs[UnityEngine.Random.Range(0, glassDestroyedPiecesPrefabs.Length)];
            var psprite = Instantiate(sprite);
            psprite.transform.parent = destroyedPiecesParent;
            psprite.transform.localPosition = new Vector3(curpos, 0);
            psprite.transform.localRotation = Quaternion.identity;
            // Shards stay hidden until DestroyObject activates them.
            psprite.gameObject.SetActive(false);
            curpos -= psprite.GetUntrimmedBounds().size.x * UnityEngine.Random.Range(0.5f, 1f);
            destroyedPieces.Add(psprite.gameObject);
        }
    }

    #endregion

    #region overriden methods

    protected override void Deserialize(string jsonString)
    {
        GlassBlockDescription tempDescription = JsonUtility.FromJson<GlassBlockDescription>(jsonString);
        // The length goes into the current description first, because ResizeBlock reads Length
        // through it.
        description.length = tempDescription.length;
        ResizeBlock();

        Durability = tempDescription.durability;
        // The loaded description then replaces the whole object, so its trigger actions and
        // durability take effect.
        description = tempDescription;
    }

    protected override string Serialize()
    {
        return JsonUtility.ToJson(description);
    }

    protected override void CreateCollisionParticles(Vector2 position, float rotation)
    {
        // The hit effect plays at the contact point, rotated about Z by the supplied angle.
        SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_Shot_glass_0", position, Quaternion.Euler(0, 0, rotation));
    }

    #endregion
}
