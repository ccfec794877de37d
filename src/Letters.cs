/*
 * Saves and rebuilds a group of letters. Deserialize looks up each described LetterType in a
 * dictionary built lazily from lettersPrefabs. It instantiates that prefab under this object and
 * places it there. Serialize works the other way, reading the Letter components of the direct
 * children back into the description.
 */
using UnityEngine;
using System.Collections.Generic;


public class Letters : ObstacleBase
{
    private const string PREFAB_NAME = "Letters";

    [System.Serializable]
    public class LettersDescription
    {
        public Letter.LetterDescription[] letters;
    }

    [SerializeField]
    private List<Letter> lettersPrefabs = new List<Letter>();

    [SerializeField]
    private LettersDescription description;

    private Dictionary<LetterType, Letter> cachedLetters;

    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    public Dictionary<LetterType, Letter> CachedLetters
    {
        get
        {
            // Built on first use; two prefabs with the same Type make Dictionary.Add throw.
            if (cachedLetters == null)
            {
                cachedLetters = new Dictionary<LetterType, Letter>();

                for (int i = 0; i < lettersPrefabs.Count; i++)
                {
                    cachedLetters.Add(lettersPrefabs[i].Type, lettersPrefabs[i]);
                }
            }

            return cachedLetters;
        }
    }

	public Letter CreateLetter(Letter.LetterDescription desc)
	{
        Letter prefabLetter = null;

        // A type with no matching prefab yields null.
        if (CachedLetters.TryGetValue((LetterType)desc.letterType, out prefabLetter))
        {		
            Letter letter = Instantiate(prefabLetter) as Letter;

		    if (letter != null)
            {
                letter.IsPatricles = desc.isParticles;

			    // Parenting the letter under this object is what lets Serialize find it again
			    // later.
			    letter.CachedTransform.SetParent(this.CachedTransform);

			    return letter;
            }
        }

		return null;
	}

    protected override void Deserialize(string jsonString)
    {
        description = JsonUtility.FromJson<LettersDescription>(jsonString);

		for (int i = 0; i < description.letters.Length; i++)
        {
			Letter letter = CreateLetter(description.letters[i]);
            Vector3 pos = description.letters[i].position;

            // Saved positions carry no depth, so every letter is put at local z 7.
            letter.CachedTransform.localPosition = new Vector3(pos.x, pos.y, 7f);
			letter.CachedTransform.localEulerAngles = description.letters[i].rotation;
		}
    }

    protected override string Serialize()
    {
        // Only direct children are read, in sibling order. Children without a Letter component are
        // skipped, and the array is rebuilt from scratch on each call.
        int count = CachedTransform.childCount;
        List<Letter> letters = new List<Letter>();

        for (int i = 0; i < count; i++)
        {
            Letter letter = CachedTransform.GetChild(i).GetComponent<Letter>();

            if (letter != null)
            {
                letters.Add(letter);
            }
        }

        description.letters = new Letter.LetterDescription[letters.Count];

        for (int i = 0; i < letters.Count; i++)
        {
            description.letters[i] = letters[i].GetDesc();
        }

        return JsonUtility.ToJson(description);
    }

   
}
