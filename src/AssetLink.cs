using System;
using UnityEngine;

// A link to an asset under a Resources folder, kept by its path.
[Serializable]
public class AssetLink
{
	#region Variables
	[SerializeField]
	private string resourcePath;
	#endregion

	#region Properties
	public string ResourcePath
	{
		get { return resourcePath; }
		set { resourcePath = value; }
	}
	#endregion

	#region Public functions
	public T Load<T>() where T : UnityEngine.Object
	{
		return string.IsNullOrEmpty(resourcePath) ? null : Resources.Load<T>(resourcePath);
	}
	#endregion
}
