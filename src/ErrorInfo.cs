using System;

[Serializable]
public class ErrorInfo
{
	public string code;
	public string message;
}
