/*
 * Draws a grid of test buttons from inspector-set data: four colored columns of three buttons
 * each, along the bottom of the screen. Clicking a button whose scene name is non-empty and equals
 * the name of a GameObject in the ScenesManager's scenes list asks that manager to show the scene.
 */
using UnityEngine;

public class HudFake : MonoBehaviour {

	ScenesManager _scenesManager;

	[SerializeField] GroupActivityTemp[] _activities = new GroupActivityTemp[4];

	
	
	/*****************************************************************************************************/
	
	void Awake()
	{
		_scenesManager = GetComponent<ScenesManager>();		
	}
	
	
	/*****************************************************************************************************/
	
	void OnGUI()
	{
		int WIDTH = 120;
		int HEIGHT = 30;
		int WIDTH_MARGIN = 20;
		int HEIGHT_MARGIN = 10;
		int NB_GROUPS = 4;
		int NB_BUTTONS = 3;
		
		// The column stride includes a trailing margin. Example: on a 1000-pixel-wide screen, 4 ×
		// 140 = 560, so startX = 220 and the last column ends at 760.
		int startX = (Screen.width - (NB_GROUPS * (WIDTH + WIDTH_MARGIN))) /2;
		// This sets the rows 3 × 40 = 120 pixels up from the bottom. The third row ends 10 pixels
		// above the screen bottom.
		int startY = Screen.height - (NB_BUTTONS * (HEIGHT + HEIGHT_MARGIN));
		
		for(int i = 0; i < NB_GROUPS; i++)
		{
			switch(i)
			{
				case 0: GUI.backgroundColor = Color.cyan; break;
				case 1: GUI.backgroundColor = Color.red; break;
				case 2: GUI.backgroundColor = Color.green; break;
				case 3: GUI.backgroundColor = Color.magenta; break;
			}
			
			for(int j = 0; j < NB_BUTTONS; j++)
			{
				// _activities needs four groups, each with three non-null entries. Otherwise these
				// lookups throw.
				string buttonLabel = _activities[i].listActivities[j].name;
				string scene = _activities[i].listActivities[j].scene;
				
				if(GUI.Button(new Rect(startX + i * (WIDTH + WIDTH_MARGIN), startY + j * (HEIGHT + HEIGHT_MARGIN), WIDTH, HEIGHT), buttonLabel))
				{
					// The scene is shown only when its name matches a GameObject name in the
					// manager's scenes list, so an empty or unknown name does nothing.
					if(scene.Length > 0 && _scenesManager.scenes.Exists( (GameObject obj) => { return obj.name==scene; } ) )
					{
						GetComponent<ScenesManager>().ShowScene(scene, Feedback.Bad, true);
					}
				}
			}
		}
	}	
}
