public static class PathUtils
{
	public static string AppendPathComponent(string path, string component)
	{
		if (string.IsNullOrEmpty(path))
		{
			return component;
		}
		return path.TrimEnd('/') + "/" + component.TrimStart('/');
	}
}
