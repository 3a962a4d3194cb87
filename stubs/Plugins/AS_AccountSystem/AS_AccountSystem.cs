// Stands in for the AS_ account system's client: no game server; accounts are kept in the Firebase database stand-in's file (node as_accounts); errors start with "Error:".
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;

[Serializable]
public class AS_MySQLField
{
	public string name = string.Empty;
	public string stringValue = string.Empty;
}

[Serializable]
public class GGame
{
}

public class AS_CoroutineCaller : MonoBehaviour
{
	public static AS_CoroutineCaller Create()
	{
		return new GameObject("AS_CoroutineCaller").AddComponent<AS_CoroutineCaller>();
	}
}

public static class AS_Methods
{
	public static void Destroy(AS_CoroutineCaller _caller)
	{
		if(_caller != null) UnityEngine.Object.Destroy(_caller.gameObject);
	}
}

public static class AS_ErrorHandling
{
	public static bool IsAnError(string _message)
	{
		return _message.StartsWith("Error:");
	}
}

public static class AS_Login
{
	public static IEnumerator TryToLogin(string _username, string _password, Action<string> _callback)
	{
		yield return null;
		foreach(DataSnapshot account in AS_MySQLFieldMethods.Accounts().Children)
		{
			if(AS_MySQLFieldMethods.Field(account, "username") == _username && AS_MySQLFieldMethods.Field(account, "password") == _password)
			{
				_callback(account.Key);
				yield break;
			}
		}
		_callback("Error: Invalid Username / Password");
	}
}

public static class AS_MySQLFieldMethods
{
	static readonly string[] form = { "id", "username", "password", "custominfo", "isactive", "cartesian" };

	internal static DataSnapshot Accounts(string _id = "")
	{
		return FirebaseDatabase.DefaultInstance.GetReference("as_accounts").Child(_id).GetValueAsync().Result;
	}

	internal static string Field(DataSnapshot _account, string _name)
	{
		foreach(DataSnapshot field in _account.Children) if(field.Key == _name) return field.Value as string;
		return null;
	}

	static void Store(AS_AccountInfo _account, int _id)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		foreach(AS_MySQLField field in _account.fields)
		{
			dict[_id + "/" + field.name] = field.name == "id" ? _id.ToString() : field.stringValue ?? string.Empty;
		}
		FirebaseDatabase.DefaultInstance.GetReference("as_accounts").UpdateChildrenAsync(dict);
	}

	public static void TryToDownloadRegistrationForm(AS_AccountInfo _account, Action<string> _callback)
	{
		_account.fields = new List<AS_MySQLField>();
		foreach(string name in form) _account.fields.Add(new AS_MySQLField { name = name });
		_callback("Registration form downloaded");
	}

	public static void TryToRegister(AS_AccountInfo _account, Action<string> _callback)
	{
		string username = null;
		foreach(AS_MySQLField field in _account.fields) if(field.name == "username") username = field.stringValue;
		if(string.IsNullOrEmpty(username))
		{
			_callback("Error: No username given");
			return;
		}
		int id = 1;
		foreach(DataSnapshot account in Accounts().Children)
		{
			if(Field(account, "username") == username)
			{
				_callback("Error: Username already exists");
				return;
			}
			id = Math.Max(id, Convert.ToInt32(account.Key) + 1);
		}
		Store(_account, id);
		_callback("Registration successful");
	}

	public static void TryToDownload(AS_AccountInfo _account, int _id, Action<string> _callback)
	{
		DataSnapshot account = Accounts(_id.ToString());
		if(account.Value == null)
		{
			_callback("Error: No account with id " + _id);
			return;
		}
		_account.fields = new List<AS_MySQLField>();
		foreach(DataSnapshot field in account.Children) _account.fields.Add(new AS_MySQLField { name = field.Key, stringValue = field.Value as string });
		_callback("Account info downloaded");
	}

	public static void TryToUpload(AS_AccountInfo _account, int _id, Action<string> _callback)
	{
		if(Accounts(_id.ToString()).Value == null)
		{
			_callback("Error: No account with id " + _id);
			return;
		}
		Store(_account, _id);
		_callback("Account info uploaded");
	}
}
