/*
 * Stores a class-type string; Send takes a command and arguments, and its body is empty.
 */
using UnityEngine;

public class Messenger
{
	private string _classType = string.Empty;
	
	public Messenger(string classType)
	{
		_classType = classType;
	}
	
	public void Send(string command, params object[] args)
	{
	}

    
}
