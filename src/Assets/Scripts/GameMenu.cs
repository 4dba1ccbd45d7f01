/*
 * Handles the menu buttons and toggles. Scene changes wait 0.3 s: a press stores the target in
 * LevelIndex, and Update later loads that level or quits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameMenu : MonoBehaviour 
{
	public GameLogic	gl;
	public IO			io;
	public GameObject 	MainCamera;
	float SoundTimer = 0.3f;
	int LevelIndex = -2;

	void Start()
	{
		gl = MainCamera.GetComponent<GameLogic>();
		io = MainCamera.GetComponent<IO>();
	}

	void Update()
	{
		// -2 means nothing is pending and -1 means quit. Any other value is a level index, loaded
		// after 0.3 s so the press sound can play.
		if (LevelIndex != -2)
		{
			if (SoundTimer <= 0)
			{
				if (LevelIndex != -1)
					Application.LoadLevel(LevelIndex);
				else
					Application.Quit();

				LevelIndex = -2;
				SoundTimer = 0.3f;
			}
			else
				SoundTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Button indices: 0 click sound, 1 save and reload this level, 2 start the wizard, 3 save and
	/// go to level 0, 4 save and quit.
	/// </summary>
	public void MenuButtonPress(int Index)
	{
		if (io == null)
			Debug.Log("IO not found");
		
		switch (Index) 
		{
		case 0: io.PlaySound(0);
		break;
		case 1:
		{
			LevelIndex = Application.loadedLevel;
			gl.PlayerData.SaveData(gl.btnOptions, Application.loadedLevel); 
			break;
		}
		case 2:  
		{
			gl.SetWizard(true);
			io.PlaySound(6);
		}
		break;
		case 3:
		{
			gl.PlayerData.SaveData(gl.btnOptions, Application.loadedLevel);
			io.PlaySound(0);
			LevelIndex = 0;
			io.SaveData(gl.btnOptions, Application.loadedLevel);
		}
		break;
		case 4:  
		{
			io.PlaySound(2);
			gl.PlayerData.SaveData(gl.btnOptions, Application.loadedLevel);
			LevelIndex = -1;
		}
		break;
		}
	}

	public void LevelButtonPress(int Index)
	{
		gl.PlayerData.SaveData(gl.btnOptions, Application.loadedLevel);
		LevelIndex = Index;
	}

	public void ToggleTaskPress(Toggle Tog)
	{
		MenuButtonPress(0);
		
		// When the task toggle is on, the tile colliders and the menu, refresh, wizard and options
		// buttons are off. Clearing ShowTask stops GameLogic's timer from closing the panel.
		bool Set = !Tog.isOn;
		
		if (gl.ShowTask)
			gl.ShowTask = false;
		
		for (int i = 0; i <= gl.Tiles.Count - 1; i++)
		{
			gl.Tiles [i].GetComponent<BoxCollider2D>().enabled = Set;
		}
		
		gl.btnMenu.gameObject.SetActive(Set);
		gl.btnRefresh.gameObject.SetActive(Set);
		gl.btnWizard.gameObject.SetActive(Set);
		gl.btnOptions.gameObject.SetActive(Set);
	}

	public void ToggleOptions(Toggle Button)
	{
		io.isAudio = !Button.isOn;
		MenuButtonPress(0);
	}
}
