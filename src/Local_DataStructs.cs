/*
 * Serializable account records: an account holds AS_MySQLField entries plus custom info naming a
 * GGame. Level and stat entries pair a name with a number and a show flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

#region Structures

#region Custom Info Structures

[Serializable]
public class AS_CustomInfo
{
	public GGame				entryGame;					// specifies the gamefrom the database to enter before loading these scores

	#region Potential Customs
	/// <summary>
	/// XmlIgnore keeps the XmlSerializer from trying to write the GameObject reference.
	/// </summary>
	[XmlIgnore]
	public GameObject 		someObject;							// game objects can't be serialized, but they can be referenced here.
	#endregion
}

#endregion

[Serializable]
public class AS_LevelInfo
{
	public string name = string.Empty;
	public int score;
	public bool show;

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to rebuild these objects.
	/// </summary>
	public AS_LevelInfo() { }
	public AS_LevelInfo(string _name, int _score){ name = _name; score = _score; }
}

[Serializable]
public class AS_StatInfo
{
	public string name = string.Empty;
	public int value;
	public bool show;

	public AS_StatInfo() { }
	public AS_StatInfo(string _name, int _value){ name = _name; value = _value; }
}

[Serializable]
public class AS_AccountInfo
{
	public List<AS_MySQLField> fields = new List<AS_MySQLField>();

	public AS_CustomInfo customInfo = new AS_CustomInfo();
}
#endregion
