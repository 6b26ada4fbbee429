/*
 * Holds a level id, a score and a friend id list alongside a PlayerLevelDataService field. OnGUI
 * draws nothing.
 */
using UnityEngine;
using Minotia;
using Minotia.Services;
using System.Collections.Generic;

public class testingamazon : MonoBehaviour {
	PlayerLevelDataService service;
	public int levelId = -1;
	public int score = 999;

	public List<string> friendIds = new List<string>(){"1234","444"};

	void OnGUI(){
	}
}
