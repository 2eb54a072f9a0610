/*
 * Immediate-mode HUD that, on each OnGUI pass, draws the activity buttons unless an enabled
 * HudFake on the same object is present. Buttons come from Game.shuffledActivities laid out in
 * colored columns. An activity appears only when an entry in Game.activitiesState has its id and
 * is marked drawn. Clicking one while no scene plays calls Game.DoActivity. It also holds a week,
 * day and time-of-day strip drawn with a custom skin in which every button keeps its pressed look.
 */
using UnityEngine;

public class HudGUI : MonoBehaviour {

	/// <summary>
	/// DisplayTime applies this skin after copying its active button state over the normal and
	/// hover states.
	/// </summary>
	public GUISkin		 guiSkin;
	
	Game _game;
	ScenesManager _scenesManager;
	
	
	/*****************************************************************************************************/
	
	void Awake() 
	{
		_game = GetComponent<Game>();
		_scenesManager = GetComponent<ScenesManager>();
	}
	
	
	/*****************************************************************************************************/
	
	void OnGUI()
	{
		// HudFake draws its own buttons in the same bottom area, so this HUD draws nothing while
		// that component is present and enabled.
		if(GetComponent<HudFake>() != null && GetComponent<HudFake>().enabled)
			return;
		
		DisplayActivities();
	}
	
	
	/*****************************************************************************************************/
	
	void DisplayEnergy()
	{
		GUI.backgroundColor = Color.yellow;
	}
	
	
	/*****************************************************************************************************/
	
	void DisplayTime()
	{
		// Centres a strip about 740 pixels wide: a 90-pixel week box, then seven 90-pixel day
		// slots starting at offset 130. The division is integer, so an odd leftover width loses
		// half a pixel.
		float x = (Screen.width - 740) / 2;
		
		// Copying the active state into normal and hover makes these display-only buttons look the
		// same whether idle, hovered or pressed. This changes the guiSkin style itself.
		guiSkin.button.normal = guiSkin.button.active;  
		guiSkin.button.hover = guiSkin.button.active;  
		GUI.skin = guiSkin;
		// week is stored from zero and shown from one, so week 0 reads as Semaine 1.
		GUI.backgroundColor = Color.cyan;
		
		// Semaine
		GUI.Button(new Rect(x, 30f, 90f, 100f), "Semaine " + (_game.week+1));
		
		// Jours de la semaine
		if(_game.day == 0) 
		{
			// The current day is drawn 90×80 instead of 70×60, in white, and moved 10 pixels left
			// and up. Both boxes therefore share the centre (x + 165, 60).
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f, 20f, 90f, 80f), "\nLundi\n");
		}
		else 
		{ 
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f, 30f, 70f, 60f), "\nLundi\n");
		}
		
		if(_game.day == 1)
		{ 
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f + 90f, 20f, 90f, 80f), "\nMardi\n");
		}
		else
		{ 
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f + 90f, 30f, 70f, 60f), "\nMardi\n");
		}
		
		if(_game.day == 2) 
		{
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f + 180f, 20f, 90f, 80f), "\nMercredi\n");
		}
		else 
		{ 
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f + 180f, 30f, 70f, 60f), "\nMercredi\n");
		}
		
		if(_game.day == 3)
		{ 
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f + 270f, 20f, 90f, 80f), "\nJeudi\n");
		}
		else
		{ 
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f + 270f, 30f, 70f, 60f), "\nJeudi\n"); 
		}
		
		if(_game.day == 4) 
		{
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f + 360f, 20f, 90f, 80f), "\nVendredi\n");
		}
		else 
		{ 
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f + 360f, 30f, 70f, 60f), "\nVendredi\n"); 
		}
		
		if(_game.day == 5)
		{ 
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f + 450f, 20f, 90f, 80f), "\nSamedi\n");
		}
		else
		{ 
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f + 450f, 30f, 70f, 60f), "\nSamedi\n");
		}
		
		if(_game.day == 6) 
		{
			GUI.contentColor = Color.white;
			GUI.Button(new Rect(x + 130f - 10f + 540f, 20f, 90f, 80f), "\nDimanche\n");
		}
		else 
		{
			GUI.contentColor = Color.cyan;
			GUI.Button(new Rect(x + 130f + 540f, 30f, 70f, 60f), "\nDimanche\n");
		}
		
		// Moments de la journée
		GUI.contentColor = Color.white;
		for(int i = 0; i < Game.MAX_ACTIVITIES_PER_DAY; i++)
		{
			// Slots already passed (dayTime greater than i) are 20 high at y 110. The current and
			// later slots are 30 high at y 105. Both are centred on y 120.
			if(_game.dayTime > i)
			{
				// 620/MAX_ACTIVITIES_PER_DAY is integer division, so each slot steps 103 pixels and the float offset
				// keeps no fraction.
				GUI.Button(new Rect(x + 130f + i * 620/Game.MAX_ACTIVITIES_PER_DAY, 110f, 98f, 20f), i.ToString());
			}
			else 
			{
				GUI.Button(new Rect(x + 130f + i * 620/Game.MAX_ACTIVITIES_PER_DAY, 105f, 98f, 30f), i.ToString());
			}
		}
	}
	
	
	/*****************************************************************************************************/
	
	void DisplayActivities()
	{
		// Clears the skin and tint that DisplayTime or earlier GUI code may have left on the
		// shared GUI state.
		GUI.skin = null;
		GUI.backgroundColor = Color.white;
		
		int WIDTH = 120;
		int HEIGHT = 30;
		int WIDTH_MARGIN = 20;
		int HEIGHT_MARGIN = 10;
		int NB_GROUPS = 4;
		int NB_BUTTONS = 3;
		
		// Unlike HudFake, this width leaves out the trailing margin. Four 120-pixel columns with
		// three 20-pixel gaps span 540 pixels, so on a 1000-pixel screen startX is 230.
		float startX = (Screen.width - (NB_GROUPS * WIDTH + (NB_GROUPS - 1) * WIDTH_MARGIN)) /2;
		float startY = Screen.height - (NB_BUTTONS * (HEIGHT + HEIGHT_MARGIN));
		int i = 0;
		// i counts groups and picks the column and its color. j counts only the buttons actually
		// drawn in a group, so hidden activities leave no gap in the column.
		foreach(Group group in Game.shuffledActivities.groups)
		{
			int j = 0;
			foreach(Activity activity in group.activities)
			{
				// A button is drawn for every state entry that matches the id and is drawn, so a
				// duplicated id in activitiesState draws the button again one row lower.
				foreach(ActivityState state in GetComponent<Game>().activitiesState)
				{
					if(state.id == activity.id && state.drawn)
					{
						// Only cases 0 to 3 set a color, so a fifth or later group keeps the
						// previous group's color.
						switch (i) 
						{
						case 0: GUI.backgroundColor = Color.cyan; break;
						case 1: GUI.backgroundColor = Color.red; break;
						case 2: GUI.backgroundColor = Color.green; break;
						case 3: GUI.backgroundColor = Color.magenta; break;
						}
						
						string buttonLabel = activity.name;
						// The button is still drawn and reports clicks while a scene plays. A
						// click then does nothing because scenePlaying short-circuits the call.
						if(GUI.Button(new Rect(startX + i * (WIDTH + WIDTH_MARGIN), startY + j * (HEIGHT + HEIGHT_MARGIN), WIDTH, HEIGHT), buttonLabel) && !_scenesManager.scenePlaying) 
						{
							_game.DoActivity(activity.id);
						}		
						j++;
					}
				}		
			}
			i++;
		}
	}
}
