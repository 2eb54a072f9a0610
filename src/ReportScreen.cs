/*
 * Drives a report screen built from pumpkin MovieClips. It has a scrolling list of four scenario
 * buttons, up and down arrows, and a detail panel with up to four saved objectives of the chosen
 * scenario. The constructor runs Init, which wires every listener and resets the panel. After
 * that, each scroll changes _scenarioStartingIndex and then calls RefreshArrows and
 * RefreshScenarioBtns. A button's visible locker child marks its scenario locked and blocks clicks
 * and hover effects. Titles come from ScenariosManager and results from the current player's
 * scenarios list.
 */
using System;
using System.Collections.Generic;

public class ReportScreen
{
	pumpkin.display.MovieClip _mcRef;
	Game _gameRef;
	
	/// <summary>
	/// Number of scenario button slots, named reportBtn_0 to reportBtn_3. It also bounds the
	/// objective panels objective_0 to objective_3.
	/// </summary>
	int _scenarioBtnNb = 4;
	/// <summary>
	/// Read once in Init, so scenarios added later go unseen until Init runs again.
	/// </summary>
	int _availableScenarioNb;
	/// <summary>
	/// Index of the scenario shown in the first button. Scrolling keeps it between 0 and
	/// _availableScenarioNb - 4, and it stays 0 when there are four scenarios or fewer.
	/// </summary>
	int _scenarioStartingIndex;
	
	pumpkin.display.MovieClip _arrowUpMc;
	pumpkin.display.MovieClip _arrowDownMc;
	/// <summary>
	/// The player's saved results, read with the same index as ScenariosManager's list. It can hold
	/// fewer entries than that list.
	/// </summary>
	List<DataScenario> _dataScenarios;
	
	pumpkin.text.TextField _selectedScenarioTxtfld;
	
	
	/************************************************************************************/
	
	public ReportScreen(pumpkin.display.MovieClip mcRef, Game gameRef)
	{
		_mcRef = mcRef;
		_gameRef = gameRef;
		Init();
	}
	
	
	/************************************************************************************/
	
	public void Init()
	{
		_availableScenarioNb = ScenariosManager.scenarios.scenarios.Count;
		_scenarioStartingIndex = 0;
		_dataScenarios = _gameRef.currentPlayer.scenarios;
		
		// scenarios selection buttons init
		for (int i = 0; i < _scenarioBtnNb; i++)
		{
			// Buttons are found by name, so the clip must contain reportBtn_0 up to reportBtn_3.
			pumpkin.display.MovieClip btnTemp = _mcRef.getChildByName<pumpkin.display.MovieClip>("reportBtn_" + i);
			btnTemp.gotoAndStop(1);
			
			if (btnTemp != null)
			{
				pumpkin.display.MovieClip lockerTemp = btnTemp.getChildByName<pumpkin.display.MovieClip>("locker");
				pumpkin.display.MovieClip goutteTemp = btnTemp.getChildByName<pumpkin.display.MovieClip>("goutte");
				// Frame 2 of goutte is the same state that every refresh and hover handler sets.
				goutteTemp.gotoAndStop(2);
			}
			
			btnTemp.addEventListener(pumpkin.events.MouseEvent.CLICK, OnScenarioButtonClick);
			btnTemp.addEventListener(pumpkin.events.MouseEvent.MOUSE_ENTER, OnScenarioButtonEnter);
			btnTemp.addEventListener(pumpkin.events.MouseEvent.MOUSE_LEAVE, OnScenarioButtonLeave);
		}
		
		// arrows init
		_arrowUpMc = _mcRef.getChildByName<pumpkin.display.MovieClip>("btnArrowUp");
		_arrowUpMc.gotoAndStop(1);
		// The up arrow scrolls toward earlier scenarios and the down arrow toward later ones.
		_arrowUpMc.addEventListener(pumpkin.events.MouseEvent.CLICK, OnClickPreviousScenario);
		_arrowUpMc.addEventListener(pumpkin.events.MouseEvent.MOUSE_ENTER, OnArrowButtonEnter);
		_arrowUpMc.addEventListener(pumpkin.events.MouseEvent.MOUSE_LEAVE, OnArrowButtonLeave);
		
		_arrowDownMc = _mcRef.getChildByName<pumpkin.display.MovieClip>("btnArrowDown");
		_arrowDownMc.gotoAndStop(1);
		_arrowDownMc.addEventListener(pumpkin.events.MouseEvent.CLICK, OnClickNextScenario);
		_arrowDownMc.addEventListener(pumpkin.events.MouseEvent.MOUSE_ENTER, OnArrowButtonEnter);
		_arrowDownMc.addEventListener(pumpkin.events.MouseEvent.MOUSE_LEAVE, OnArrowButtonLeave);
		
		// Both refreshes rely on the scenario count, starting index and _dataScenarios set at the
		// top of Init.
		RefreshArrows();
		RefreshScenarioBtns();
		
		// detailed panel init
		_selectedScenarioTxtfld = _mcRef.getChildByName<pumpkin.text.TextField>("scenario_title");
		// These placeholder texts are replaced by DisplayDetailedInfo. The objective panels stay
		// hidden until an unlocked scenario is clicked.
		_selectedScenarioTxtfld.text = "Selectionnez un scénario";
		
		for (int i = 0; i < _scenarioBtnNb; i++)
		{
			// There is one objective panel per button slot, so at most four objectives can appear.
			pumpkin.display.MovieClip objectiveMc = _mcRef.getChildByName<pumpkin.display.MovieClip>("objective_"+i);
			objectiveMc.visible = false;
			
			if (objectiveMc != null)
			{
				pumpkin.text.TextField titleTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("objective_title");
				titleTxtfld.text = "Titre à initialiser";
				
				pumpkin.text.TextField errorTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("errorNb");
				errorTxtfld.text = "99";
				
				pumpkin.text.TextField inactivityTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("inactivityNb");
				inactivityTxtfld.text = "99";
				
				pumpkin.display.MovieClip validIconMc = objectiveMc.getChildByName<pumpkin.display.MovieClip>("validIcon");
				validIconMc.gotoAndStop(1);
			}
		}
	}
	
	
	/************************************************************************************/
	
	void SetArrowClickable(int arrowType, bool isClickable)
	{
		pumpkin.display.MovieClip arrowTemp = null;
		
		// An arrowType of 0 selects the down arrow, and any other value selects the up arrow.
		if (arrowType == 0)
			arrowTemp = _arrowDownMc;
		else
			arrowTemp = _arrowUpMc;

		// The arrow returns to frame 1 before its state is set. A disabled arrow drops to 20%
		// opacity and shows greyMc, which the hover handlers read as the disabled flag.
		arrowTemp.gotoAndStop(1);
		pumpkin.display.MovieClip grayTemp = arrowTemp.getChildByName<pumpkin.display.MovieClip>("greyMc");
		
		if (isClickable)
		{
			arrowTemp.alpha = 1;
			grayTemp.visible = false;
		}
		else
		{
			arrowTemp.alpha = 0.2f;
			grayTemp.visible = true;
		}
	}
	
	
	/************************************************************************************/
	
	void OnArrowButtonEnter(pumpkin.events.CEvent e)
	{
		pumpkin.display.MovieClip mcTemp = e.currentTarget as pumpkin.display.MovieClip;
		
		// A visible greyMc means the arrow is disabled, so hovering plays no sound and changes no
		// frame.
		if (mcTemp.getChildByName<pumpkin.display.MovieClip>("greyMc").visible)
			return;
		
		SoundManager2.GOPlaySound("22-Survol bouton", false, 0);
		
		// Frame 2 is the hover look. greyMc is set hidden again after the frame change.
		mcTemp.gotoAndStop(2);
		mcTemp.getChildByName<pumpkin.display.MovieClip>("greyMc").visible = false;
	}
	
	void OnArrowButtonLeave(pumpkin.events.CEvent e)
	{
		pumpkin.display.MovieClip mcTemp = e.currentTarget as pumpkin.display.MovieClip;
		
		if (mcTemp.getChildByName<pumpkin.display.MovieClip>("greyMc").visible)
			return;
		
		mcTemp.gotoAndStop(1);
		mcTemp.getChildByName<pumpkin.display.MovieClip>("greyMc").visible = false;
	}
	
	
	/************************************************************************************/
	
	void RefreshArrows()
	{
		// Scrolling is possible only with more than four scenarios. Example: with 6 scenarios and
		// start 2, up is enabled (2 > 0) and down is disabled (2 + 4 = 6, not below 6).
		if (_availableScenarioNb > _scenarioBtnNb)
		{
			if (_scenarioStartingIndex == 0)
				SetArrowClickable(1, false);
			else
				SetArrowClickable(1, true);
			
			if (_scenarioStartingIndex + _scenarioBtnNb < _availableScenarioNb)
				SetArrowClickable(0, true);
			else
				SetArrowClickable(0, false);
		}
		else
		{
			SetArrowClickable(0, false);
			SetArrowClickable(1, false);
		}
	}
	
	
	/************************************************************************************/
	
	void RefreshScenarioBtns()
	{
		// Button i shows scenario _scenarioStartingIndex + i, and slots past the end of the list
		// are hidden. Example: with 6 scenarios and start 2, the buttons show 2, 3, 4 and 5. With
		// 3 scenarios, button 3 is hidden.
		int scenarioIndex = _scenarioStartingIndex;
		
		bool currentScenarioIsUnlocked = false;
		
		for (int i = 0; i < _scenarioBtnNb; i++)
		{
			pumpkin.display.MovieClip scenarioBtn = _mcRef.getChildByName<pumpkin.display.MovieClip>("reportBtn_" + i);
			
			if (scenarioIndex < _availableScenarioNb)
			{
				scenarioBtn.visible = true;
				
				pumpkin.display.MovieClip lockerTemp = scenarioBtn.getChildByName<pumpkin.display.MovieClip>("locker");
				
				//init locker text
				lockerTemp.getChildByName<pumpkin.text.TextField>("title").text = ScenariosManager.scenarios.scenarios[scenarioIndex].title;
				
				// A scenario is unlocked only when saved data exists at the same index with a
				// non-null, non-empty objective list. An empty list, a shorter list or a null
				// objective list all leave it locked.
				if (_dataScenarios.Count == 0)
					currentScenarioIsUnlocked = false;
				else if (scenarioIndex < _dataScenarios.Count)
				{
					if (_dataScenarios[scenarioIndex].savedObjectives != null && _dataScenarios[scenarioIndex].savedObjectives.Count > 0)
						currentScenarioIsUnlocked = true;
					else
						currentScenarioIsUnlocked = false;
				}
				else
					currentScenarioIsUnlocked = false;
				
				// The locker overlay doubles as the lock flag that the click and hover handlers
				// check.
				lockerTemp.visible = !currentScenarioIsUnlocked;
				
				scenarioBtn.gotoAndStop(1);
				
				// init hole mc
				scenarioBtn.getChildByName<pumpkin.display.MovieClip>("goutte").gotoAndStop(2);
				
				//init test text
				scenarioBtn.getChildByName<pumpkin.text.TextField>("title").text = ScenariosManager.scenarios.scenarios[scenarioIndex].title;

				// Turns off mouse handling on the button's child clips, leaving mouse input to the
				// button itself.
				scenarioBtn.mouseChildrenEnabled = false;
			}
			else
			{
				scenarioBtn.visible = false;
			}
			
			scenarioIndex++;
		}
	}
	
	
	/************************************************************************************/
	
	void OnClickPreviousScenario(pumpkin.events.CEvent e)
	{
		// Each click moves the window by one scenario. The guard repeats the arrow's enabled rule,
		// so clicking a dimmed arrow, which keeps its listener, changes nothing.
		if (_scenarioStartingIndex > 0)
		{
			_scenarioStartingIndex--;
			RefreshArrows();
			RefreshScenarioBtns();
		}
	}
	
	/// <summary>
	/// Stops once the last scenario sits in the fourth button, for example at start 2 with 6
	/// scenarios.
	/// </summary>
	void OnClickNextScenario(pumpkin.events.CEvent e)
	{
		if (_scenarioStartingIndex + _scenarioBtnNb < _availableScenarioNb)
		{
			_scenarioStartingIndex++;
			RefreshArrows();
			RefreshScenarioBtns();
		}
	}
	
	void OnScenarioButtonClick(pumpkin.events.CEvent e)
	{
		pumpkin.display.MovieClip mcTemp = e.currentTarget as pumpkin.display.MovieClip;
		
		// A locked button only plays the blocked sound.
		if (mcTemp.getChildByName<pumpkin.display.MovieClip>("locker").visible)
		{
			SoundManager2.GOPlaySound("25-Scénario bloqué", false, 0);
			return;
		}
		
		SoundManager2.GOPlaySound("24-scénario choisi", false, 0);
		
		// The slot number is parsed from the clip name. Example: reportBtn_2 gives 2, so with
		// start 3 the click selects scenario 5.
		int buttonId = Convert.ToInt32(mcTemp.name.Replace("reportBtn_", string.Empty));
		
		int targetScenarioIndex = _scenarioStartingIndex + buttonId;
		
		DisplayDetailedInfo(targetScenarioIndex);
	}
	
	
	/************************************************************************************/
	
	void DisplayDetailedInfo(int scenarioIndex)
	{
		// The title always updates. The objective panels change only when saved data exists at
		// this index, and otherwise keep their previous content.
		_selectedScenarioTxtfld.text = ScenariosManager.scenarios.scenarios[scenarioIndex].title;
		
		if (scenarioIndex < _dataScenarios.Count)
		{
			DataScenario scenario = _dataScenarios[scenarioIndex];
			// Clicks reach this method only from unlocked buttons, whose objective list is
			// non-null and non-empty.
			int totalObjNb = scenario.savedObjectives.Count;
			
			for (int i = 0; i < _scenarioBtnNb; i++)
			{
				pumpkin.display.MovieClip objectiveMc = _mcRef.getChildByName<pumpkin.display.MovieClip>("objective_"+i);
				
				// Panels beyond the scenario's objective count are hidden. Objectives past the
				// fourth are not shown.
				if (i < totalObjNb)
				{
					objectiveMc.visible = true;
					
					DataObjective dataObjective = scenario.savedObjectives[i];
					
					pumpkin.text.TextField titleTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("objective_title");
					// Objectives are numbered from 1 on screen.
					titleTxtfld.text = "Objectif "+(i+1)+" : "+dataObjective.title;
					
					pumpkin.text.TextField errorTitleTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("errorTitle");
					
					pumpkin.text.TextField errorTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("errorNb");
					errorTxtfld.text = string.Empty + dataObjective.errorNb;
					errorTxtfld.visible = true;
					
					pumpkin.text.TextField inactivityTitleTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("inactivityTitle");
					
					pumpkin.text.TextField inactivityTxtfld = objectiveMc.getChildByName<pumpkin.text.TextField>("inactivityNb");
					inactivityTxtfld.text = string.Empty + dataObjective.inactivityNb;
					inactivityTxtfld.visible = true;
					
					pumpkin.display.MovieClip validIconMc = objectiveMc.getChildByName<pumpkin.display.MovieClip>("validIcon");
					validIconMc.gotoAndStop(1);
					validIconMc.visible = true;

					// Zero errors and zero inactivity show only the valid icon. Any nonzero count
					// hides the icon and shows both counts with their titles.
					if (dataObjective.errorNb == 0 && dataObjective.inactivityNb == 0)
					{
						validIconMc.visible = true;
						
						errorTitleTxtfld.visible = false;
						errorTxtfld.visible = false;
						inactivityTitleTxtfld.visible = false;
						inactivityTxtfld.visible = false;
					}
					else
					{
						validIconMc.visible = false;
						
						errorTitleTxtfld.visible = true;
						errorTxtfld.visible = true;
						inactivityTitleTxtfld.visible = true;
						inactivityTxtfld.visible = true;
					}
				}
				else
				{
					objectiveMc.visible = false;
				}
			}
		}
	}
	
	
	/************************************************************************************/
	
	void OnScenarioButtonEnter(pumpkin.events.CEvent e)
	{
		pumpkin.display.MovieClip mcTemp = e.currentTarget as pumpkin.display.MovieClip;
		
		if (mcTemp.getChildByName<pumpkin.display.MovieClip>("locker").visible)
			return;
		
		// The title is read before the frame change and written back after it, so the hover frame
		// keeps the scenario's title.
		string btnTitle = (mcTemp.getChildByName<pumpkin.text.TextField>("title").text);
		
		SoundManager2.GOPlaySound("22-Survol bouton", false, 0);
		mcTemp.gotoAndStop(2);
		mcTemp.getChildByName<pumpkin.text.TextField>("title").text = btnTitle;
		// Resets goutte and locker to the states RefreshScenarioBtns gives an unlocked button.
		mcTemp.getChildByName<pumpkin.display.MovieClip>("goutte").gotoAndStop(2);
		mcTemp.getChildByName<pumpkin.display.MovieClip>("locker").visible = false;
	}
	
	void OnScenarioButtonLeave(pumpkin.events.CEvent e)
	{
		// Mirrors the enter handler, returning the button to frame 1 without a sound and keeping
		// its title.
		pumpkin.display.MovieClip mcTemp = e.currentTarget as pumpkin.display.MovieClip;
		
		if (mcTemp.getChildByName<pumpkin.display.MovieClip>("locker").visible)
			return;
		
		string btnTitle = (mcTemp.getChildByName<pumpkin.text.TextField>("title").text);
		
		mcTemp.gotoAndStop(1);
		mcTemp.getChildByName<pumpkin.text.TextField>("title").text = btnTitle;
		mcTemp.getChildByName<pumpkin.display.MovieClip>("goutte").gotoAndStop(2);
		mcTemp.getChildByName<pumpkin.display.MovieClip>("locker").visible = false;
	}
}
