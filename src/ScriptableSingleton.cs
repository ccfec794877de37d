using UnityEngine;

// A settings asset loaded once from Resources under its type's name.
public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableSingleton<T>
{
	#region Variables
	private static T instance;
	#endregion

	#region Properties
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load<T>(typeof(T).Name);
				if (instance == null)
				{
					instance = CreateInstance<T>();
				}
			}
			return instance;
		}
	}
	#endregion
}
