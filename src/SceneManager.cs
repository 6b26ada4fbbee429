/*
 * Lists scene identifiers and pairs one identifier with a scene string.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public enum SceneNames
{
	START,
	LOAD,
	MENU,

	PROTOTYPE,

	DIASHOTE,
	GUISHOTE,
	PUSHTOSTART,
	CLUEHOTE,
	RENOSHOTE,
	NIXIEHOTE,
	E3HOTE
}

/// <summary>
/// Serializable so Unity stores both public fields.
/// </summary>
[System.Serializable]
public class SceneLoader
{
	public SceneNames _enumName;
	public string scene;
}
