/*
 * Builds and drives the in-game overlay on the SWF display stage. Start loads each clip from the
 * SWF libraries, scales it from an 800×600 design to the screen and stacks it on the stage. After
 * that, public methods called by the game update health, clock, days, goals, inventory and
 * messages, and open modal popups. Those popups set _game.pause while open, and their button
 * handlers clear it and hand the result back through _game.execCallback, DoActivity or a screen
 * change. Many steps are chained through Tweener callbacks named by string, so those names must
 * match methods here. Update runs only between the fade-in and the fade-out, where it advances the
 * tutorial and rotates timed messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using UnityEngine;

/// <summary>
/// A MonoBehaviour that needs a scene object named "Game" carrying both a Game and a ScenesManager
/// component; Awake looks both up by that name.
/// </summary>
public class Hud : MonoBehaviour
{
	/// <summary>
	/// Assigned outside this class; Start instantiates it four times, once per activity wheel, and
	/// reads a WheelActivity component from each copy.
	/// </summary>
	public GameObject			prefabWheel;

	private Game				_game;
	private ScenesManager		_scenesManager;
	private Stage				_stage;
	
	private MovieClip			_hudActivities;
	private MovieClip			_hudActivityName;
	private MovieClip			_hudBlack;
	private MovieClip			_hudGoalFx;
	private MovieClip			_hudGoalsContainer;
	private MovieClip			_hudHealth;
	private MovieClip			_hudInventory;
	private MovieClip			_hudMessage;
	private MovieClip			_hudPlayerName;
	private MovieClip			_hudPopupActivity;
	private MovieClip			_hudPopupChoice2;
	private MovieClip			_hudPopupChoice3;
	private MovieClip			_hudPopupConclusion;
	private MovieClip			_hudPopupGameOver;
	private MovieClip			_hudPopupMessage;
	private MovieClip			_hudPopupNewDay;
	private MovieClip			_hudPopupSettings;
	private MovieClip			_hudPopupYesNo;
	private MovieClip			_hudTime;
	private MovieClip			_hudTuto;
	private MovieClip			_hudTutoActivities;
	/// <summary>
	/// Open goal clips in opening order; CloseGoal slides whichever entry is first after a removal
	/// up to the top slot.
	/// </summary>
	private List<MovieClip>		_hudGoals;
	private WheelActivity		_wheelConsultation;
	private WheelActivity		_wheelTreatments;
	private WheelActivity		_wheelHobbies;
	private WheelActivity		_wheelQuotidian;

	/// <summary>
	/// Children of the "days" strip inside the time clip, cached by Start; SetDay relabels them and
	/// AnimDays slides the strip.
	/// </summary>
	private MovieClip			_hudTimeDays;
	private MovieClip			_hudTimeDay1;
	private MovieClip			_hudTimeDay2;
	private MovieClip			_hudTimeDay3;
	private MovieClip			_hudTimeDay4;
	private MovieClip			_hudTimeDay5;
	private MovieClip			_hudTimeDay6;
	private MovieClip			_hudTimeDay7;
	private MovieClip			_hudTimeDay7bis;
	private MovieClip			_hudTimeDayNew;

	/// <summary>
	/// Time.time when the current temporary message went up; zero means none is shown and the
	/// permanent text is in place, which SetMessage and Update both test.
	/// </summary>
	private float				_lastMessageTime;
	/// <summary>
	/// Temporary messages waiting for the bar; Update shows the oldest one each time the previous
	/// one expires.
	/// </summary>
	private Queue<string>		_messagesQueue;
	
	/// <summary>
	/// Activities behind the buttons of the open activity popup, in button order; set to null when
	/// that popup closes.
	/// </summary>
	private List<Activity>		_popupActivities;
	
	/// <summary>
	/// Id picked in the open choice or activity popup; it stays null until a choice button is
	/// clicked, and the OK handlers ignore clicks while it is null.
	/// </summary>
	private string				_choice;
	/// <summary>
	/// Shared by the message popup and the goal effect: each opening overwrites it, so OK runs the
	/// callback of the most recent caller.
	/// </summary>
	private string				_callback;
	private string				_callbackYes;
	private string				_callbackNo;
	
	/// <summary>
	/// Set per message popup; when true, OK advances the day time instead of running _callback.
	/// </summary>
	private bool				_forwardTime;
	
	private string				_permanentMessage;
	/// <summary>
	/// Seconds a temporary message stays up before Update replaces it.
	/// </summary>
	private float				_messageDisplayTime = 10.0f;
	// The conclusion text's height in the popup's design, which its layout at scale 1 fits.
	private float				_conclusionTextHeight;

	/// <summary>
	/// Screen size over the 800×600 design size, e.g. 1600×900 gives 2 and 1.5; positions use both,
	/// while most clips scale both axes by the width ratio.
	/// </summary>
	private float				_widthRatio;
	private float				_heightRatio;

	/// <summary>
	/// True only between the end of Show's fade and the end of Hide's fade; Update returns at once
	/// while it is false.
	/// </summary>
	private bool				_hudShown;
	/// <summary>
	/// Current tutorial bubble, which is also its frame in _hudTuto; Start and setTuto set it to 1,
	/// and a value above 6 means the tutorial has ended.
	/// </summary>
	private int					_tutoStep;

	/// <summary>
	/// How many times the activities hint has appeared since the last Show; SetTutoActivities stops
	/// at two.
	/// </summary>
	private int					_tutoActivitiesCount;
	/// <summary>
	/// Week number shown in the time clip; SetWeek seeds it and AnimDays adds one when called with
	/// value 0.
	/// </summary>
	private int					_weekValue;
	/// <summary>
	/// Grow-and-shrink cycles done on _itemPulsing; PulseItem stops after three.
	/// </summary>
	private int					_nbItemPulses;
	private MovieClip			_itemPulsing;
	/// <summary>
	/// Temporary animation clip for adding or removing the ITEM_ORDONNANCE item; the matching
	/// completion handler takes it off the stage and clears it.
	/// </summary>
	private MovieClip			_ordonnanceAnim;

	/// <summary>
	/// Counts goals opened since ResetGoals and numbers the next one.
	/// </summary>
	private int					_nbGoals;
	/// <summary>
	/// Counts CloseGoal calls since ResetGoals.
	/// </summary>
	private int					_closedGoalsNb;

	/// <summary>
	/// Callback ids of the open two- or three-choice popup, where index 0 belongs to btnChoice1.
	/// </summary>
	private	List<string>		_popupChoices;
	/// <summary>
	/// Which choice popup is open, so the shared choice handlers act on the right clip.
	/// </summary>
	private	MovieClip			_hudPopupChoiceVisible = null;
	/// <summary>
	/// Result passed to SetGameOver, read again when the game over buttons appear and when Quit is
	/// clicked.
	/// </summary>
	private string				_gameoverResult;

	/// <summary>
	/// Selects which of the four wheels SetActivity fills.
	/// </summary>
	public enum GroupActivity
	{
	   Consultation,
	   Treatments,
	   Hobbies,
	   Quotidian
	}

	public string permanentMessage
	{
		get { return _permanentMessage; }
	}
	
	public int tutoStep
	{
		get { return _tutoStep; }
	}

	/// <summary>
	/// Runs before Start, so the ratios exist when Start positions the clips; they are computed
	/// once here from the screen size at that moment.
	/// </summary>
	private void Awake()
	{
		_hudShown = false;

		_game = GameObject.Find("Game").GetComponent<Game>();
		_scenesManager = GameObject.Find("Game").GetComponent<ScenesManager>();

		_widthRatio = Screen.width / 800.0f;
		_heightRatio = Screen.height / 600.0f;
	}
	
	/// <summary>
	/// Creates each HUD clip, sets its position, scale and starting frame, wires the permanent
	/// button listeners and adds everything to the stage. Popups start hidden while the black cover
	/// starts visible, so the screen stays dark until Show fades it out.
	/// </summary>
	public void Start()
	{
		// The overlay camera's stage must exist by now; each clip below becomes its child.
		_stage = MovieClipOverlayCameraBehaviour.instance.stage;

		// popup message
		
		_hudPopupMessage = new MovieClip("SWF/UI.swf:Hud_PopupMessage");
		// Design coordinates times the ratios: at 1600×900 the point (410, 340) lands at (820,
		// 510).
		_hudPopupMessage.x = 410 * _widthRatio;
		_hudPopupMessage.y = 340 * _heightRatio;
		_hudPopupMessage.scaleX = _widthRatio;
		// Both axes use the width ratio, so the popup keeps its drawn proportions when the
		// screen's aspect differs from 4:3.
		_hudPopupMessage.scaleY = _widthRatio;
		_hudPopupMessage.getChildByName<TextField>("description").text = string.Empty;
		_hudPopupMessage.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		// With the button's children excluded from the mouse, clicks and hovers report the button
		// clip rather than its inner text or shapes.
		_hudPopupMessage.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_hudPopupMessage.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnMessageButtonOKClick);
		_hudPopupMessage.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupMessage.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudPopupMessage.visible = false;

		// popup yesno
		
		_hudPopupYesNo = new MovieClip("SWF/UI.swf:Hud_PopupYesNo");
		_hudPopupYesNo.x = 410 * _widthRatio;
		_hudPopupYesNo.y = 340 * _heightRatio;
		_hudPopupYesNo.scaleX = _widthRatio;
		_hudPopupYesNo.scaleY = _widthRatio;
		_hudPopupYesNo.getChildByName<TextField>("description").text = string.Empty;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").gotoAndStop(1);
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").mouseChildrenEnabled = false;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").gotoAndStop(1);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").mouseChildrenEnabled = false;
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudPopupYesNo.visible = false;

		// popup gameover

		_hudPopupGameOver = new MovieClip("SWF/UI.swf:Hud_Popup_GameOver");
		_hudPopupGameOver.x = 410 * _widthRatio;
		_hudPopupGameOver.y = 340 * _heightRatio;
		_hudPopupGameOver.scaleX = _widthRatio;
		_hudPopupGameOver.scaleY = _widthRatio;
		_hudPopupGameOver.getChildByName<TextField>("description").text = string.Empty;
		_hudPopupGameOver.gotoAndStop(1);
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").gotoAndStop(1);
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").mouseChildrenEnabled = false;
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").addEventListener(MouseEvent.CLICK, OnButtonReplayClick);
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").gotoAndStop(1);
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").mouseChildrenEnabled = false;
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").addEventListener(MouseEvent.CLICK, OnButtonQuitClick);
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudPopupGameOver.visible = false;

		// popup conclusion

		_hudPopupConclusion = new MovieClip("SWF/UI.swf:Hud_PopupConclusion");
		// Centred by pixel width rather than by a design x; SetPopupConclusion resets y each time
		// it opens.
		_hudPopupConclusion.x = Screen.width / 2;
		_hudPopupConclusion.y = 270 * _heightRatio;
		_hudPopupConclusion.scaleX = _widthRatio;
		_hudPopupConclusion.scaleY = _widthRatio;
		_hudPopupConclusion.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_hudPopupConclusion.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_hudPopupConclusion.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnConclusionButtonOKClick);
		_hudPopupConclusion.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupConclusion.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudPopupConclusion.visible = false;
		// Measured once here, before SetPopupConclusion changes the text, and used there as the
		// reference height.
		_conclusionTextHeight = _hudPopupConclusion.getChildByName<TextField>("description").height;

		// popup new day
		
		_hudPopupNewDay = new MovieClip("SWF/UI.swf:Hud_Popup_NewDay");
		_hudPopupNewDay.x = 415 * _widthRatio;
		_hudPopupNewDay.y = 240 * _heightRatio;
		_hudPopupNewDay.scaleX = _widthRatio;
		_hudPopupNewDay.scaleY = _widthRatio;
		_hudPopupNewDay.gotoAndStop(1);
		_hudPopupNewDay.visible = false;

		// popup settings
		
		_hudPopupSettings = new MovieClip("SWF/UI.swf:Hud_PopupSettings");
		_hudPopupSettings.x = 410 * _widthRatio;
		_hudPopupSettings.y = 333 * _heightRatio;
		_hudPopupSettings.scaleX = _widthRatio;
		_hudPopupSettings.scaleY = _widthRatio;
		_hudPopupSettings.visible = false;
		
		// hud goals container

		_hudGoals = new List<MovieClip>();
		// Plain container, so ResetGoals can remove the goal clips by emptying it.
		_hudGoalsContainer = new MovieClip();

		// hud goal fx

		_hudGoalFx = new MovieClip("SWF/UI.swf:Hud_Goal_FX");
		_hudGoalFx.x = 255 * _widthRatio;
		_hudGoalFx.y = 227 * _heightRatio;
		_hudGoalFx.scaleX = _widthRatio;
		_hudGoalFx.scaleY = _widthRatio;
		_hudGoalFx.gotoAndStop(1);
		_hudGoalFx.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnGoalButtonOKClick);
		_hudGoalFx.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_hudGoalFx.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_hudGoalFx.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudGoalFx.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudGoalFx.visible = false;

		// player name

		_hudPlayerName = new MovieClip("SWF/Hud.swf:Hud_PlayerName");
		_hudPlayerName.x = 0;
		_hudPlayerName.y = 0;
		_hudPlayerName.scaleX = _widthRatio;
		_hudPlayerName.scaleY = _widthRatio;

		// popup activity

		_hudPopupActivity = new MovieClip("SWF/UI.swf:Hud_PopupChoice");
		_hudPopupActivity.x = 410 * _widthRatio;
		_hudPopupActivity.y = 280 * _heightRatio;
		_hudPopupActivity.scaleX = _widthRatio;
		_hudPopupActivity.scaleY = _widthRatio;
		_hudPopupActivity.visible = false;

		// tuto activities

		_hudTutoActivities = new MovieClip("SWF/UI.swf:Hud_TutoActivities");
		_hudTutoActivities.x = 250 * _widthRatio;
		_hudTutoActivities.y = 350 * _heightRatio;
		_hudTutoActivities.scaleX = _widthRatio;
		_hudTutoActivities.scaleY = _widthRatio;
		_hudTutoActivities.visible = false;

		// popup choix

		_hudPopupChoice2 = new MovieClip("SWF/UI.swf:Hud_PopupChoice2");
		_hudPopupChoice2.x = 410 * _widthRatio;
		_hudPopupChoice2.y = 280 * _heightRatio;
		_hudPopupChoice2.scaleX = _widthRatio;
		_hudPopupChoice2.scaleY = _widthRatio;
		_hudPopupChoice2.visible = false;

		_hudPopupChoice3 = new MovieClip("SWF/UI.swf:Hud_PopupChoice3");
		_hudPopupChoice3.x = 410 * _widthRatio;
		_hudPopupChoice3.y = 280 * _heightRatio;
		_hudPopupChoice3.scaleX = _widthRatio;
		_hudPopupChoice3.scaleY = _widthRatio;
		_hudPopupChoice3.visible = false;

		// hud health

		_hudHealth = new MovieClip("SWF/Hud.swf:Hud_Health");
		_hudHealth.x = 0;
		_hudHealth.y = 0;
		// The health gauge is the one clip scaled by the height ratio.
		_hudHealth.scaleX = _heightRatio;
		_hudHealth.scaleY = _heightRatio;
		// Starts on frame 100 until SetHealth moves it.
		_hudHealth.gotoAndStop(100);

		// hud time
		
		_hudTime = new MovieClip("SWF/Hud.swf:Hud_Time");
		// Placed at the right screen edge; x gets no ratio.
		_hudTime.x = Screen.width;
		_hudTime.y = -1;
		_hudTime.scaleX = _widthRatio;
		_hudTime.scaleY = _widthRatio;
		_hudTime.getChildByName<MovieClip>("btnExit").gotoAndStop(1);
		_hudTime.getChildByName<MovieClip>("btnExit").mouseChildrenEnabled = false;
		_hudTime.getChildByName<MovieClip>("btnExit").addEventListener(MouseEvent.CLICK, OnButtonExitClick);
		// The exit and settings buttons hover through OnButtonExitEnter, which skips the hover
		// effect while a scene plays or the game is paused.
		_hudTime.getChildByName<MovieClip>("btnExit").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonExitEnter);
		_hudTime.getChildByName<MovieClip>("btnExit").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudTime.getChildByName<MovieClip>("btnSettings").gotoAndStop(1);
		_hudTime.getChildByName<MovieClip>("btnSettings").mouseChildrenEnabled = false;
		_hudTime.getChildByName<MovieClip>("btnSettings").addEventListener(MouseEvent.CLICK, OnButtonSettingsClick);
		_hudTime.getChildByName<MovieClip>("btnSettings").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonExitEnter);
		_hudTime.getChildByName<MovieClip>("btnSettings").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_hudTime.getChildByName<MovieClip>("currentWeek").gotoAndStop(1);

		// init shutter pour week 

		_hudTimeDays = _hudTime.getChildByName<MovieClip>("days");
		_hudTimeDay1 = _hudTimeDays.getChildByName<MovieClip>("day1");
		_hudTimeDay2 = _hudTimeDays.getChildByName<MovieClip>("day2");
		_hudTimeDay3 = _hudTimeDays.getChildByName<MovieClip>("day3");
		_hudTimeDay4 = _hudTimeDays.getChildByName<MovieClip>("day4");
		_hudTimeDay5 = _hudTimeDays.getChildByName<MovieClip>("day5");
		_hudTimeDay6 = _hudTimeDays.getChildByName<MovieClip>("day6");
		_hudTimeDay7 = _hudTimeDays.getChildByName<MovieClip>("day7");
		_hudTimeDay7bis = _hudTimeDays.getChildByName<MovieClip>("day7bis");
		_hudTimeDayNew = _hudTimeDays.getChildByName<MovieClip>("dayNew");
		_hudTimeDays.gotoAndStop(1);
		_hudTimeDay1.gotoAndStop(1);
		_hudTimeDay2.gotoAndStop(1);
		_hudTimeDay3.gotoAndStop(1);
		_hudTimeDay4.gotoAndStop(1);
		_hudTimeDay5.gotoAndStop(1);
		_hudTimeDay6.gotoAndStop(1);
		_hudTimeDay7.gotoAndStop(1);
		_hudTimeDay7bis.gotoAndStop(1);
		_hudTimeDayNew.gotoAndStop(1);

		// init myclock

		_hudTime.getChildByName<MovieClip>("dayTime").gotoAndStop(1);
		_hudTime.getChildByName<MovieClip>("dayTime").getChildByName<MovieClip>("anim").gotoAndStop(1);
		_hudTime.getChildByName<MovieClip>("dayTime").mouseEnabled = false;

		// inventory

		_hudInventory = new MovieClip("SWF/Hud.swf:Hud_Inventory");
		_hudInventory.x = 8 * _widthRatio;
		_hudInventory.y = 470 * _heightRatio;
		_hudInventory.getChildByName<MovieClip>("item1").visible = false;
		_hudInventory.getChildByName<MovieClip>("item2").visible = false;
		_hudInventory.getChildByName<MovieClip>("item3").visible = false;

		// hud activities
		
		_hudActivities = new MovieClip("SWF/Hud.swf:Hud_Activities");
		_hudActivities.x = 0;
		_hudActivities.y = Screen.height;
		_hudActivities.scaleX = _widthRatio;
		_hudActivities.scaleY = _widthRatio;

		// Four copies of the wheel prefab, each bound below to one named wheel inside the
		// activities clip; setWheels later chooses which ones show.
		_wheelConsultation = (Instantiate(prefabWheel) as GameObject).GetComponent<WheelActivity>();
		_wheelTreatments = (Instantiate(prefabWheel) as GameObject).GetComponent<WheelActivity>();
		_wheelHobbies = (Instantiate(prefabWheel) as GameObject).GetComponent<WheelActivity>();
		_wheelQuotidian = (Instantiate(prefabWheel) as GameObject).GetComponent<WheelActivity>();

		_wheelConsultation.SetClip(_hudActivities.getChildByName<MovieClip>("wheelConsultation"));
		_wheelTreatments.SetClip(_hudActivities.getChildByName<MovieClip>("wheelTreatments"));
		_wheelHobbies.SetClip(_hudActivities.getChildByName<MovieClip>("wheelHobbies"));
		_wheelQuotidian.SetClip(_hudActivities.getChildByName<MovieClip>("wheelQuotidian"));

		// hud message

		_hudMessage = new MovieClip("SWF/Hud.swf:Hud_Message");
		_hudMessage.x = Screen.width / 2;
		_hudMessage.y = 464 * _heightRatio;
		_hudMessage.scaleX = _widthRatio;
		_hudMessage.scaleY = _widthRatio;
		_messagesQueue = new Queue<string>();
		
		// activity name

		_hudActivityName = new MovieClip("SWF/Hud.swf:Hud_Activity_Tooltip");
		_hudActivityName.scaleX = _widthRatio;
		_hudActivityName.scaleY = _widthRatio;
		_hudActivityName.visible = false;

		// hud tuto

		_tutoStep = 1;

		// Tutorial bubbles live on the frames of this clip; ShowNextTuto jumps to the frame that
		// matches _tutoStep.
		_hudTuto = new MovieClip("SWF/UI.swf:Hud_Tuto");
		_hudTuto.scaleX = _widthRatio;
		_hudTuto.scaleY = _widthRatio;
		_hudTuto.stop();
		_hudTuto.visible = false;

		// hud black

		_hudBlack = new MovieClip("SWF/UI.swf:Hud_Black");
		_hudBlack.scaleX = _widthRatio;
		_hudBlack.scaleY = _widthRatio;
		_hudBlack.visible = true;

		// add children to display list

		_stage.addChild(_hudTime);
		_stage.addChild(_hudHealth);
		_stage.addChild(_hudPlayerName);
		_stage.addChild(_hudActivities);
		_stage.addChild(_hudInventory);
		_stage.addChild(_hudMessage);
		_stage.addChild(_hudGoalsContainer);
		_stage.addChild(_hudPopupNewDay); 
		_stage.addChild(_hudPopupMessage);
		_stage.addChild(_hudPopupYesNo);
		_stage.addChild(_hudGoalFx);
		_stage.addChild(_hudPopupActivity);
		_stage.addChild(_hudPopupChoice2);
		_stage.addChild(_hudPopupChoice3);
		_stage.addChild(_hudPopupGameOver);
		_stage.addChild(_hudPopupConclusion);
		_stage.addChild(_hudPopupSettings);
		_stage.addChild(_hudTutoActivities);
		_stage.addChild(_hudActivityName);
		_stage.addChild(_hudTuto);
		_stage.addChild(_hudBlack);
	}

	/// <summary>
	/// Grows the clock arrow's shape to 2.5× over half a second; OnTimerPulse then shrinks it back
	/// to 1, giving one pulse per call.
	/// </summary>
	public void PulseTimer()
	{
		MovieClip circle = (_hudTime.getChildByName<MovieClip>("dayTime").getChildByName<MovieClip>("arrow")).getChildByName<MovieClip>("shape");
		Tweener.addTween(circle, Tweener.Hash("time", 0.5, "scaleX", 2.5, "scaleY", 2.5, "onCompleteGameObject", gameObject, "onCompleteGameMethod", "OnTimerPulse"));
	}
	
	private void OnTimerPulse()
	{
		MovieClip circle = (_hudTime.getChildByName<MovieClip>("dayTime").getChildByName<MovieClip>("arrow")).getChildByName<MovieClip>("shape");
		Tweener.addTween(circle, Tweener.Hash("time", 0.5, "scaleX", 1, "scaleY", 1));
	}

	/// <summary>
	/// Hides all three slots, item1 to item3, the only slots the inventory code uses.
	/// </summary>
	public void ResetInventory()
	{
		_hudInventory.getChildByName<MovieClip>("item1").visible = false;
		_hudInventory.getChildByName<MovieClip>("item2").visible = false;
		_hudInventory.getChildByName<MovieClip>("item3").visible = false;
	}

	/// <summary>
	/// Only ITEM_ORDONNANCE has a removal animation; other ids do nothing.
	/// </summary>
	public void RemoveItem(string itemId)
	{
		// removing
		if (itemId == "ITEM_ORDONNANCE")
		{
			_ordonnanceAnim = new MovieClip("SWF/Hud.swf:OrdonnanceAnim2");
			_ordonnanceAnim.x = 683.90f * _widthRatio;
			_ordonnanceAnim.y = 272.65f * _heightRatio;
			_ordonnanceAnim.gotoAndStop(1);
			_stage.addChild(_ordonnanceAnim);
			
			Hashtable parameters = new Hashtable();
			parameters.Add("delay", 0.5);
			// The tween runs the clip to its last frame over totalFrames / 24 seconds, i.e. at 24
			// frames a second, so 48 frames take 2 seconds after the 0.5-second delay.
			parameters.Add("time", _ordonnanceAnim.totalFrames / 24.0f);
			parameters.Add("gotoAndStop", _ordonnanceAnim.totalFrames);
			parameters.Add("onStartGameObject", gameObject);
			// When the tween starts, slot item1 is hidden; when it completes, the animation clip
			// leaves the stage.
			parameters.Add("onStartGameMethod", "OnOrdonnanceRemoving");
			parameters.Add("onCompleteGameObject", gameObject);
			parameters.Add("onCompleteGameMethod", "OnOrdonnanceRemoved");
			Tweener.addTween(_ordonnanceAnim, parameters);
		}
	}
	
	/// <summary>
	/// Called as the removal tween starts; it hides slot item1, the slot OnOrdonnanceAdded fills
	/// first when all three are empty.
	/// </summary>
	private void OnOrdonnanceRemoving()
	{
		MovieClip item =_hudInventory.getChildByName<MovieClip>("item1");
		item.visible = false;
	}
	
	private void OnOrdonnanceRemoved()
	{
		_stage.removeChild(_ordonnanceAnim);
		_ordonnanceAnim = null;
	}

	/// <summary>
	/// Plays the ITEM_ORDONNANCE arrival animation after 1.5 seconds, then OnOrdonnanceAdded places
	/// the icon; other ids do nothing.
	/// </summary>
	public void AddItem(string itemId)
	{
		// adding
		if (itemId == "ITEM_ORDONNANCE")
		{
			_ordonnanceAnim = new MovieClip("SWF/Hud.swf:OrdonnanceAnim");
			_ordonnanceAnim.x = 683.90f * _widthRatio;
			_ordonnanceAnim.y = 272.65f * _heightRatio;
			_ordonnanceAnim.gotoAndStop(1);
			_stage.addChild(_ordonnanceAnim);
			
			Hashtable parameters = new Hashtable();
			parameters.Add("delay", 1.5);
			parameters.Add("time", _ordonnanceAnim.totalFrames / 24.0f);
			parameters.Add("gotoAndStop", _ordonnanceAnim.totalFrames);
			parameters.Add("onCompleteGameObject", gameObject);
			parameters.Add("onCompleteGameMethod", "OnOrdonnanceAdded");
			Tweener.addTween(_ordonnanceAnim, parameters);
		}
	}
	
	/// <summary>
	/// Removes the animation, then puts the item into the first hidden slot of three and starts its
	/// pulses; if all three slots are visible the loop finds none and the item is not placed.
	/// </summary>
	private void OnOrdonnanceAdded()
	{
		_stage.removeChild(_ordonnanceAnim);
		_ordonnanceAnim = null;
		
		for (int i = 0; i < 3; i++)
		{
			MovieClip item = _hudInventory.getChildByName<MovieClip>("item" + (i + 1));
			if (!item.visible)
			{
				item.gotoAndStop("ITEM_ORDONNANCE");
				item.visible = true;
				// Resetting the counter before PulseItem gives exactly three pulses for this item.
				_nbItemPulses = 0;
				_itemPulsing = item;
				PulseItem();
				break;
			}
		}
	}

	/// <summary>
	/// With OnItemPulse this forms a loop: grow to 1.5, shrink to 0.6 and count, three times over
	/// about 3 seconds; only then does OnItemAdded attach the mouse listeners, so the item cannot
	/// be clicked while it pulses.
	/// </summary>
	private void PulseItem()
	{
		if (_nbItemPulses < 3)
		{
			Tweener.addTween(_itemPulsing, Tweener.Hash("time", 0.5, "scaleX", 1.5, "scaleY", 1.5, "onCompleteGameObject", gameObject, "onCompleteGameMethod", "OnItemPulse"));
		}
		else
		{
			OnItemAdded(_itemPulsing);
		}
	}
	
	private void OnItemPulse()
	{
		_nbItemPulses++;
		Tweener.addTween(_itemPulsing, Tweener.Hash("time", 0.5, "scaleX", 0.6, "scaleY", 0.6, "onCompleteGameObject", gameObject, "onCompleteGameMethod", "PulseItem"));
	}
	
	/// <summary>
	/// Attaches the click and hover listeners; the item rests at scale 0.6, where the last pulse
	/// left it.
	/// </summary>
	private void OnItemAdded(MovieClip item)
	{
		item.addEventListener(MouseEvent.CLICK, OnItemClick);
		item.addEventListener(MouseEvent.MOUSE_ENTER, OnItemEnter);
		item.addEventListener(MouseEvent.MOUSE_LEAVE, OnItemLeave);
	}

	/// <summary>
	/// Shrinks the item back to its rest scale and opens a message popup with forwardTime false, so
	/// OK calls execCallback with a null callback rather than advancing the day time.
	/// </summary>
	private void OnItemClick(CEvent e)
	{
		if (_game.pause) return;
		
		MovieClip item = e.currentTarget as MovieClip;
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.2);
		parameters.Add("scaleX", 0.6);
		parameters.Add("scaleY", 0.6);
		Tweener.addTween(item, parameters);

		SetPopupMessage(ScenarioManager.GetTextById("TEXT_ORDONNANCE"), null, false);
	}
	
	/// <summary>
	/// Hover grows the item from its rest scale 0.6 to 1.0 over 0.2 seconds, and leave restores
	/// 0.6; both are ignored while paused.
	/// </summary>
	private void OnItemEnter(CEvent e)
	{
		if (_game.pause) return;
		
		MovieClip item = e.currentTarget as MovieClip;
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.2);
		parameters.Add("scaleX", 1.0);
		parameters.Add("scaleY", 1.0);
		Tweener.addTween(item, parameters);
	}
	
	private void OnItemLeave(CEvent e)
	{
		if (_game.pause) return;
		
		MovieClip item = e.currentTarget as MovieClip;
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.2);
		parameters.Add("scaleX", 0.6);
		parameters.Add("scaleY", 0.6);
		Tweener.addTween(item, parameters);
	}

	/// <summary>
	/// Reads the comma-separated ACTIVITIES setting, picks the layout for its entry count and
	/// places the matching wheels; e.g. "SANTE,LOISIR" uses the two-slot layout, putting the
	/// consultation wheel at x 302 and the hobbies wheel at x 495.
	/// </summary>
	public void setWheels()
	{
		// Slot positions for one to four wheels across the 800-wide design; y -29 is relative to
		// the activities clip.
		Vector2[] wheelsPos1 = new Vector2[] { new Vector2(400, -29) };
		Vector2[] wheelsPos2 = new Vector2[] { new Vector2(302, -29), new Vector2(495, -29) };
		Vector2[] wheelsPos3 = new Vector2[] { new Vector2(204, -29), new Vector2(400, -29), new Vector2(592, -29) };
		Vector2[] wheelsPos4 = new Vector2[] { new Vector2(110, -29), new Vector2(302, -29), new Vector2(495, -29), new Vector2(687, -29) };

		// Entries are compared exactly against the case labels below, so a space after a comma
		// would match no case.
		Setting setting = ScenarioManager.scenario.settings.Find(obj => obj.id == "ACTIVITIES");
		string[] wheels = setting.value.Split(',');

		Vector2[] wheelsPos = null;
		if (wheels.Length == 1)
		{
			wheelsPos = wheelsPos1;
		}
		else if (wheels.Length == 2)
		{
			wheelsPos = wheelsPos2;
		}
		else if (wheels.Length == 3)
		{
			wheelsPos = wheelsPos3;
		}
		else if (wheels.Length == 4)
		{
			wheelsPos = wheelsPos4;
		}

		// All wheels are hidden first, so a wheel missing from the setting stays hidden.
		_wheelConsultation.clip.visible = false;
		_wheelTreatments.clip.visible = false;
		_wheelHobbies.clip.visible = false;
		_wheelQuotidian.clip.visible = false;
		
		for (int i = 0; i < wheels.Length; i++)
		{
			// An entry with no matching case is skipped but still uses up its slot position.
			switch (wheels[i])
			{
				case "MEDICAMENT":
					_wheelTreatments.clip.x = wheelsPos[i].x;
					_wheelTreatments.clip.y = wheelsPos[i].y;
					_wheelTreatments.clip.visible = true;
					break;
				case "SANTE":
					_wheelConsultation.clip.x = wheelsPos[i].x;
					_wheelConsultation.clip.y = wheelsPos[i].y;
					_wheelConsultation.clip.visible = true;
					break;
				case "LOISIR":
					_wheelHobbies.clip.x = wheelsPos[i].x;
					_wheelHobbies.clip.y = wheelsPos[i].y;
					_wheelHobbies.clip.visible = true;
					break;
				case "VIE":
					_wheelQuotidian.clip.x = wheelsPos[i].x;
					_wheelQuotidian.clip.y = wheelsPos[i].y;
					_wheelQuotidian.clip.visible = true;
					break;
			}
		}
	}

	/// <summary>
	/// Hides the time, health, name and activity bars when the tutorial is on and shows them when
	/// it is off; either way the tutorial restarts at step 1, and Update reveals the bars step by
	/// step.
	/// </summary>
	public void setTuto(bool enabled)
	{
		_hudTime.visible = !enabled;
		_hudHealth.visible = !enabled;
		_hudPlayerName.visible = !enabled;
		_hudActivities.visible = !enabled;
		_tutoStep = 1;
	}

	public void SetTutoActivities()
	{
		// Runs only with the tutorial enabled, after step 6 has been passed, and at most twice per
		// Show.
		if (!_game.tutoEnabled || _tutoStep < 7 || _tutoActivitiesCount >= 2) return;
		_tutoActivitiesCount++;
		
		// Fades in over a second after 0.5 seconds; OnTutoActivitiesShown then holds it for 3
		// seconds and fades it out over a second, leaving it visible at alpha 0.
		_hudTutoActivities.visible = true;
		_hudTutoActivities.alpha = 0;
		
		Hashtable parameters = new Hashtable();
		parameters.Add("delay", 0.5);
		parameters.Add("time", 1.0);
		parameters.Add("alpha", 1);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "OnTutoActivitiesShown");
		Tweener.addTween(_hudTutoActivities, parameters);
	}
	
	private void OnTutoActivitiesShown()
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("delay", 3.0);
		parameters.Add("time", 1.0);
		parameters.Add("alpha", 0);
		Tweener.addTween(_hudTutoActivities, parameters);
	}
	
	/// <summary>
	/// Removing the tweens first keeps a pending fade from running on the hidden clip.
	/// </summary>
	public void HideTutoActivities()
	{
		Tweener.removeTweens(_hudTutoActivities);
		_hudTutoActivities.visible = false;
	}
	
	/// <summary>
	/// Starts a new HUD session: clears the message bar and queue, resets the hint counter and
	/// fades the black cover from opaque to clear over 0.7 seconds before OnShown runs.
	/// </summary>
	public void Show()
	{
		_hudTutoActivities.visible = false;
		_tutoActivitiesCount = 0;

		// reset message text
		_hudMessage.getChildByName<TextField>("message").text = string.Empty;
		_permanentMessage = string.Empty;
		_lastMessageTime = 0;
		_messagesQueue.Clear();

		_hudBlack.visible = true;
		_hudBlack.alpha = 1.0f;
		
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.7);
		parameters.Add("alpha", 0);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "OnShown");
		Tweener.addTween(_hudBlack, parameters);
	}

	/// <summary>
	/// Setting _hudShown here rather than in Show keeps Update idle during the fade-in.
	/// </summary>
	private void OnShown()
	{
		SoundManager2.ChangeMusic("eltatec-loop2");
		_hudBlack.visible = false;
		_hudShown = true;
		_game.OnHudShown();
	}

	/// <summary>
	/// Fades the black cover in over 0.7 seconds and passes screenName through the tween to
	/// OnHided; the cover stays visible afterwards, so the next Show starts from black.
	/// </summary>
	public void Hide(string screenName)
	{
		_hudBlack.visible = true;
		_hudBlack.alpha = 0.0f;
		
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.7);
		parameters.Add("alpha", 1);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "OnHided");
		parameters.Add("onCompleteGameObjectParams", screenName);
		Tweener.addTween(_hudBlack, parameters);
	}
	
	/// <summary>
	/// Stops Update and lets the game switch to the named screen.
	/// </summary>
	private void OnHided(string screenName)
	{
		_hudShown = false;
		_game.OnHudHided(screenName);
	}
	
	/// <summary>
	/// Shows the bubble on the frame for the current step, fading in over half a second; Update
	/// hides it on the next mouse release.
	/// </summary>
	public void ShowNextTuto()
	{
		_hudTuto.gotoAndStop(_tutoStep);
		_hudTuto.visible = true;
		_hudTuto.alpha = 0.0f;
		
		// bubble movies in
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.5);
		parameters.Add("alpha", 1);
		Tweener.addTween(_hudTuto, parameters);
	}

	/// <summary>
	/// Reflects the plain message popup alone; the other popups are not checked.
	/// </summary>
	public bool IsPopupShown()
	{
		return _hudPopupMessage.visible;
	}
	
	/// <summary>
	/// Closes the settings popup and removes the twelve listeners OnButtonSettingsClick added, so
	/// reopening does not register them twice, then resumes the game.
	/// </summary>
	private void OnSettingsButtonOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		_hudPopupSettings.visible = false;

		// soundhudPopupSettings
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").removeEventListener(MouseEvent.CLICK, OnSettingsButtonSoundClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").removeEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").removeEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);
		// music
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").removeEventListener(MouseEvent.CLICK, OnSettingsButtonMusicClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").removeEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").removeEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);
		// fullscreen
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").removeEventListener(MouseEvent.CLICK, OnSettingsButtonFullscreenClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").removeEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").removeEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);
		// ok
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").removeEventListener(MouseEvent.CLICK, OnSettingsButtonOKClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		
		_game.pause = false;
	}
	
	/// <summary>
	/// Settings toggles use two frame pairs: 1 on and 2 on-hovered, 4 off and 5 off-hovered; hover
	/// moves 1→2 or 4→5 and leave moves back.
	/// </summary>
	private void OnSettingsButtonEnter(CEvent e)
	{
		MovieClip button = (MovieClip)e.target;
		if (button.currentFrame == 1)
		{
			button.gotoAndStop(2);
		}
		else if (button.currentFrame == 4)
		{
			button.gotoAndStop(5);
		}
	}
	
	private void OnSettingsButtonLeave(CEvent e)
	{
		MovieClip button = (MovieClip)e.target;
		if (button.currentFrame == 2)
		{
			button.gotoAndStop(1);
		}
		else if (button.currentFrame == 5)
		{
			button.gotoAndStop(4);
		}
	}

	/// <summary>
	/// A click arrives while the button is hovered, so it flips between the hovered frames 2 and 5,
	/// changing the shown state while keeping the hover look.
	/// </summary>
	private void OnSettingsButtonClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");
		
		MovieClip button = (MovieClip)e.target;
		if (button.currentFrame == 2)
		{
			button.gotoAndStop(5);
		}
		else if (button.currentFrame == 5)
		{
			button.gotoAndStop(2);
		}
	}
	
	/// <summary>
	/// The frame flips after the SoundManager2 call; the opening frame came from
	/// SoundManager2._bFXOn.
	/// </summary>
	private void OnSettingsButtonSoundClick(CEvent e)
	{
		SoundManager2.MuteSound();
		OnSettingsButtonClick(e);
	}

	private void OnSettingsButtonMusicClick(CEvent e)
	{
		SoundManager2.MuteMusic();
		OnSettingsButtonClick(e);
	}
	
	/// <summary>
	/// Flips Unity's fullscreen flag; the button opened on frame 4 when fullscreen was on.
	/// </summary>
	private void OnSettingsButtonFullscreenClick(CEvent e)
	{
		Screen.fullScreen = !Screen.fullScreen;
		OnSettingsButtonClick(e);
	}
	
	/// <summary>
	/// Shared hover pair for plain buttons: frame 2 while hovered, frame 1 at rest.
	/// </summary>
	private void OnButtonEnter(CEvent e)
	{
		SoundManager2.GOPlaySound("22-Survol bouton");
		(e.currentTarget as MovieClip).gotoAndStop(2);
	}
	
	private void OnButtonLeave(CEvent e)
	{
		(e.currentTarget as MovieClip).gotoAndStop(1);
	}

	/// <summary>
	/// Ignored while a scene plays or the game is paused; otherwise it pauses and opens settings,
	/// with each toggle on the frame for its current state and fresh listeners attached.
	/// </summary>
	private void OnButtonSettingsClick(CEvent e)
	{
		if (_scenesManager.scenePlaying) return;
		if (_game.pause) return;

		SoundManager2.GOPlaySound("33-fermeture popup");

		_game.pause = true;

		// sound
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").gotoAndStop(SoundManager2._bFXOn ? 1 : 4);
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").mouseChildrenEnabled = false;
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").addEventListener(MouseEvent.CLICK, OnSettingsButtonSoundClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").addEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnSound").addEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);
		// music
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").gotoAndStop(SoundManager2._bMusicOn ? 1 : 4);
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").mouseChildrenEnabled = false;
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").addEventListener(MouseEvent.CLICK, OnSettingsButtonMusicClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").addEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnMusic").addEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);
		// fullscreen
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").gotoAndStop(!Screen.fullScreen ? 1 : 4);
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").mouseChildrenEnabled = false;
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").addEventListener(MouseEvent.CLICK, OnSettingsButtonFullscreenClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").addEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnFullscreen").addEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);
		// ok
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnSettingsButtonOKClick);
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_hudPopupSettings.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_hudPopupSettings.visible = true;
	}

	/// <summary>
	/// Same guards as settings; opens the shared Yes/No popup with the exit handlers, which either
	/// answer removes again.
	/// </summary>
	private void OnButtonExitClick(CEvent e)
	{
		if (_scenesManager.scenePlaying) return;
		if (_game.pause) return;

		SoundManager2.GOPlaySound("20-ouverture popup");

		_game.pause = true;

		_hudPopupYesNo.getChildByName<TextField>("description").text = "Voulez-vous quitter la partie ?";
		// The popup has one frame per line count: after the text is set, numLines picks the frame,
		// e.g. a two-line question shows frame 2.
		int numLines = (int)Math.Round(_hudPopupYesNo.getChildByName<TextField>("description").numLines);
		_hudPopupYesNo.gotoAndStop(numLines);
		_hudPopupYesNo.visible = true;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.CLICK, OnExitButtonYesClick);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.CLICK, OnExitButtonNoClick);
	}
	
	private void OnButtonExitEnter(CEvent e)
	{
		if (_scenesManager.scenePlaying) return;
		if (_game.pause) return;
		
		SoundManager2.GOPlaySound("22-Survol bouton");
		(e.currentTarget as MovieClip).gotoAndStop(2);
	}
	
	/// <summary>
	/// Leaves the game: the replay and tutorial flags are cleared and Hide fades to the title
	/// screen; pause is not cleared here.
	/// </summary>
	private void OnExitButtonYesClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");
		
		_hudPopupYesNo.visible = false;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").removeEventListener(MouseEvent.CLICK, OnExitButtonYesClick);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").removeEventListener(MouseEvent.CLICK, OnExitButtonNoClick);
		_game.replayGame = false;
		_game.tutoEnabled = false;
		SoundManager2.ChangeMusic("eltatec-loop");
		Hide(Constants.SCREEN_TITLE);
	}
	
	private void OnExitButtonNoClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");
		
		_hudPopupYesNo.visible = false;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").removeEventListener(MouseEvent.CLICK, OnExitButtonYesClick);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").removeEventListener(MouseEvent.CLICK, OnExitButtonNoClick);
		_game.pause = false;
	}

	public int NbGoals
	{
		get { return _nbGoals; }
	}

	public int ClosedGoalsNb
	{
		get { return _closedGoalsNb; }
	}

	/// <summary>
	/// Empties the goals container from the front until no child is left and zeroes both counters,
	/// so the next OpenGoal becomes goal 1.
	/// </summary>
	public void ResetGoals()
	{
		while (_hudGoalsContainer.numChildren > 0)
		{
			_hudGoalsContainer.removeChildAt(0);
		}
		
		_hudGoals.Clear();
		_nbGoals = 0;
		_closedGoalsNb = 0;
	}
	
	/// <summary>
	/// Adds goal number _nbGoals + 1, named GOAL_&lt;n&gt; so ShowGoal and CloseGoal can find it,
	/// stacked 65 design pixels below the previous one: goal 1 at y 60, goal 2 at 125, goal 3 at
	/// 190.
	/// </summary>
	public void OpenGoal(string text)
	{
		MovieClip goal = new MovieClip("SWF/UI.swf:Hud_Icon_Goal");
		
		goal.name = "GOAL_" + (_nbGoals + 1);
		goal.getChildByName<TextField>("goal").text = "Objectif  " + (_nbGoals + 1);
		goal.getChildByName<TextField>("goal").mouseEnabled = false;
		goal.getChildByName<TextField>("description").text = text;
		goal.x = 60 * _widthRatio;
		goal.y = (60 + 65 * _nbGoals) * _heightRatio;
		goal.scaleX = _widthRatio;
		goal.scaleY = _widthRatio;
		goal.gotoAndStop(1);
		goal.getChildByName<MovieClip>("button").gotoAndStop(1);
		goal.alpha = 0;
		_hudGoalsContainer.addChild(goal);
		_hudGoals.Add(goal);
		
		Hashtable parameters = new Hashtable();
		// Each goal waits 0.7 seconds per earlier goal, so goals opened together fade in one after
		// another; the sound plays as each fade starts.
		parameters.Add("delay", 0.7 * _nbGoals);
		parameters.Add("time", 0.7);
		parameters.Add("alpha", 1);
		parameters.Add("onStartGameObject", gameObject);
		parameters.Add("onStartGameMethod", "OnOpenGoal");
		Tweener.addTween(goal, parameters);

		// Opening the first goal clears the scenario's current objectives before this one is
		// recorded.
		if (_nbGoals == 0)
		{
			_game.currentScenario.ClearCurrentObjectives();
		}

		_game.currentScenario.AddCurrentObjective(new DataObjective(text));

		_nbGoals++;

		// From the second goal on, ShowGoal is called with the new goal's number, which _nbGoals
		// holds after the increment.
		if (_hudGoals.Count > 1)
		{
			ShowGoal(_nbGoals);
		}
	}

	private void OnOpenGoal()
	{
		SoundManager2.GOPlaySound("31-ouverture objectif");
	}
	
	/// <summary>
	/// Collapses each goal by running its clip to the last frame at twice 24 frames a second, e.g.
	/// 24 frames in half a second; OnCompleteHideGoal then makes its button clickable.
	/// </summary>
	public void HideGoals()
	{
		for (int i = 0; i < _hudGoals.Count; i++)
		{
			MovieClip goal = _hudGoals[i];

			Hashtable parameters = new Hashtable();
			parameters.Add("time", goal.totalFrames / 24.0f / 2);
			parameters.Add("gotoAndStop", goal.totalFrames);
			parameters.Add("onCompleteGameObject", gameObject);
			parameters.Add("onCompleteGameMethod", "OnCompleteHideGoal");
			parameters.Add("onCompleteGameObjectParams", goal);
			Tweener.addTween(goal, parameters);
		}
	}
	
	/// <summary>
	/// Attaches click and hover listeners to the collapsed goal's button, so a click can reopen it.
	/// </summary>
	private void OnCompleteHideGoal(MovieClip goal)
	{
		for (int i = 0; i < _hudGoals.Count; i++)
		{
			MovieClip button = goal.getChildByName<MovieClip>("button");
			button.mouseChildrenEnabled = false;
			button.addEventListener(MouseEvent.CLICK, OnGoalClick);
			button.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
			button.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		}
	}
	
	/// <summary>
	/// Reopens a collapsed goal: removes the button's listeners, resets the button and tweens the
	/// goal clip, the button's parent, back to frame 1 over half a second.
	/// </summary>
	private void OnGoalClick(CEvent e)
	{
		MovieClip button = (MovieClip)e.target;
		MovieClip goal = (MovieClip)button.parent;

		button.removeEventListener(MouseEvent.CLICK, OnGoalClick);
		button.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		button.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		button.gotoAndStop(1);
		
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.5f);
		parameters.Add("gotoAndStop", 1);
		Tweener.addTween(goal, parameters);
	}

	/// <summary>
	/// Opens goal GOAL_&lt;index&gt; the way a click does, finding it by name in the container.
	/// </summary>
	private void ShowGoal(int index)
	{
		MovieClip goal = _hudGoalsContainer.getChildByName<MovieClip>("GOAL_" + index);
		if (goal != null)
		{
			MovieClip button = goal.getChildByName<MovieClip>("button");
			// The null checks log the missing goal or button; a missing goal is not tweened.
			if (button != null)
			{
				button.removeEventListener(MouseEvent.CLICK, OnGoalClick);
				button.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
				button.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
				button.gotoAndStop(1);
			}
			else
			{
				Debug.Log("goal button is null for goal: " + index);
			}

			Hashtable parameters = new Hashtable();
			parameters.Add("time", 0.5f);
			parameters.Add("gotoAndStop", 1);
			Tweener.addTween(goal, parameters);
		}
		else
		{
			Debug.Log("goal is null, index: " + index);
		}
	}

	/// <summary>
	/// Marks a goal done: pauses the game, stores the callback for the effect's OK button, removes
	/// GOAL_&lt;index&gt;, slides the first remaining goal to the top slot and plays the completion
	/// effect; if goals remain, GOAL_&lt;index + 1&gt; is opened.
	/// </summary>
	public void CloseGoal(int index, string callback = null)
	{
		_closedGoalsNb++;
		SoundManager2.GOPlaySound("32-fermeture objectif");
		_game.pause = true;
		_callback = callback;
		
		MovieClip goal = _hudGoalsContainer.getChildByName<MovieClip>("GOAL_" + index);
		_hudGoalsContainer.removeChild(goal);
		_hudGoals.Remove(goal);

		// The first remaining goal moves to y 60 over 0.7 seconds; later goals keep their y.
		if (_hudGoals.Count >= 1)
		{
			Hashtable parameters = new Hashtable();
			parameters.Add("time", 0.7);
			parameters.Add("y", 60 * _heightRatio);
			Tweener.addTween(_hudGoals[0], parameters);
		}

		// set goal fx
		string text = ScenarioManager.scenario.texts.Find(obj => obj.id == "TEXT_GOAL_" + index).data;
		_hudGoalFx.gotoAndStop(1);
		_hudGoalFx.getChildByName<MovieClip>("btnOK").visible = false;
		_hudGoalFx.getChildByName<MovieClip>("box").visible = false;
		_hudGoalFx.getChildByName<MovieClip>("box").getChildByName<TextField>("description").text = text;
		_hudGoalFx.getChildByName<MovieClip>("goutte").getChildByName<TextField>("goal").text = "Objectif " + index;
		_hudGoalFx.visible = true;
		
		Hashtable parameters2 = new Hashtable();
		// 51 frames over 2.125 seconds is the same 24 frames a second used elsewhere; UpdateGoalFx
		// runs on each tween update.
		parameters2.Add("time", 2.125f);
		parameters2.Add("gotoAndStop", 51);
		parameters2.Add("onUpdateGameObject", gameObject);
		parameters2.Add("onUpdateGameMethod", "UpdateGoalFx");
		Tweener.addTween(_hudGoalFx, parameters2);

		if (_hudGoals.Count > 0)
		{
			ShowGoal(index + 1);
		}
	}

	/// <summary>
	/// Shows the text box from frame 31 on and the OK button on the final frame alone, so the
	/// effect cannot be dismissed before it finishes.
	/// </summary>
	private void UpdateGoalFx()
	{
		if (_hudGoalFx.currentFrame >= 31)
		{
			_hudGoalFx.getChildByName<MovieClip>("box").visible = true;
		}
		else
		{
			_hudGoalFx.getChildByName<MovieClip>("box").visible = false;
		}

		if (_hudGoalFx.currentFrame == _hudGoalFx.totalFrames)
		{
			_hudGoalFx.getChildByName<MovieClip>("btnOK").visible = true;
		}
		else
		{
			_hudGoalFx.getChildByName<MovieClip>("btnOK").visible = false;
		}
	}

	/// <summary>
	/// Resumes the game and runs the callback given to CloseGoal.
	/// </summary>
	private void OnGoalButtonOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		_hudGoalFx.visible = false;
		_game.pause = false;
		_game.execCallback(_callback);
	}

	/// <summary>
	/// Routes the list to the wheel of the given group; wheel stays null only for a value outside
	/// the four enum members.
	/// </summary>
	public void SetActivity(GroupActivity groupActivity, List<Activity> activities, bool animate)
	{
		WheelActivity wheel = null;
		switch (groupActivity)
		{
			case GroupActivity.Consultation:
				wheel = _wheelConsultation;
				break;
			case GroupActivity.Treatments:
				wheel = _wheelTreatments;
				break;
			case GroupActivity.Hobbies:
				wheel = _wheelHobbies;
				break;
			case GroupActivity.Quotidian:
				wheel = _wheelQuotidian;
				break;
		}

		if (wheel == null)
		{
			return;
		}

		wheel.SetActivities(activities, animate);
	}

	/// <summary>
	/// Holds a wheel clip on its last frame once it gets there; the three handlers below do the
	/// same for the other wheels.
	/// </summary>
	public void OnUpdateWheelConsultation(CEvent e)
	{
		MovieClip wheel = e.target as MovieClip;
		if (wheel.currentFrame == wheel.totalFrames)
		{
			wheel.stop();
		}
	}
	
	public void OnUpdateWheelTreatments(CEvent e)
	{
		MovieClip wheel = e.target as MovieClip;
		if (wheel.currentFrame == wheel.totalFrames)
		{
			wheel.stop();
		}
	}
	
	public void OnUpdateWheelHobbies(CEvent e)
	{
		MovieClip wheel = e.target as MovieClip;
		if (wheel.currentFrame == wheel.totalFrames)
		{
			wheel.stop();
		}
	}

	public void OnUpdateWheelQuotidian(CEvent e)
	{
		MovieClip wheel = e.target as MovieClip;
		if (wheel.currentFrame == wheel.totalFrames)
		{
			wheel.stop();
		}
	}
	
	/// <summary>
	/// Opens the message popup, pausing the game until OK. Each ". " becomes a line break, so "Eat.
	/// Sleep." shows two lines and the clip jumps to frame 2; callback and forwardTime decide what
	/// OK does.
	/// </summary>
	public void SetPopupMessage(string value, string callback = null, bool forwardTime = true)
	{
		SoundManager2.GOPlaySound("21-ouverture popup importante");

		_game.pause = true;
		_callback = callback;
		_forwardTime = forwardTime;

		string val = value.Replace(". ", ".\n");

		// Frame 1 is set before the text, so the line count is measured there; the count then
		// selects the frame.
		_hudPopupMessage.gotoAndStop(1);
		_hudPopupMessage.getChildByName<TextField>("description").text = val;
		int numLines = (int)Math.Round(_hudPopupMessage.getChildByName<TextField>("description").numLines);
		_hudPopupMessage.gotoAndStop(numLines);

		if (numLines > 6)
		{
			_hudPopupMessage.getChildByName<TextField>("description").text = val;
		}

		_hudPopupMessage.visible = true;
	}
	
	/// <summary>
	/// Closes the message popup, shows the message bar and maybe the activities hint, then
	/// continues in one of three ways: another queued game message opens, or forwardTime advances
	/// the day time, or the stored callback runs. In the first two cases the callback is dropped
	/// without running.
	/// </summary>
	private void OnMessageButtonOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		_hudPopupMessage.visible = false;
		_game.pause = false;

		ShowMessage(true);
		SetTutoActivities();
		
		// show next message
		if (_game.IsMessageToShow())
		{
			StartCoroutine(_game.ShowMessage());
			_callback = null;
		}
		else if (_forwardTime)
		{
			StartCoroutine(_game.UpdateDayTime());
			_callback = null;
		}
		else
		{
			_game.execCallback(_callback);
		}
	}

	/// <summary>
	/// Stores both callbacks and adds the Yes/No click handlers; whichever button is clicked
	/// removes both handlers, resumes and runs its callback.
	/// </summary>
	public void SetPopupYesNo(string value, string callbackYes, string callbackNo)
	{
		SoundManager2.GOPlaySound("20-ouverture popup");

		_game.pause = true;
		_callbackYes = callbackYes;
		_callbackNo = callbackNo;
		
		_hudPopupYesNo.getChildByName<TextField>("description").text = value;
		int numLines = (int)Math.Round(_hudPopupYesNo.getChildByName<TextField>("description").numLines);
		_hudPopupYesNo.gotoAndStop(numLines);
		_hudPopupYesNo.visible = true;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.CLICK, OnButtonYesClick);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.CLICK, OnButtonNoClick);
	}
	
	private void OnButtonYesClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		_hudPopupYesNo.visible = false;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").removeEventListener(MouseEvent.CLICK, OnButtonYesClick);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").removeEventListener(MouseEvent.CLICK, OnButtonNoClick);
		_game.pause = false;
		_game.execCallback(_callbackYes);
	}
	
	private void OnButtonNoClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		_hudPopupYesNo.visible = false;
		_hudPopupYesNo.getChildByName<MovieClip>("btnYes").removeEventListener(MouseEvent.CLICK, OnButtonYesClick);
		_hudPopupYesNo.getChildByName<MovieClip>("btnNo").removeEventListener(MouseEvent.CLICK, OnButtonNoClick);
		_game.pause = false;
		_game.execCallback(_callbackNo);
	}

	public void ShowMessage(bool value)
	{
		_hudMessage.visible = value;
	}

	/// <summary>
	/// The permanent text is the bar's fallback, shown in white whenever no temporary message is
	/// up; temporary texts are queued, and the first shows at once in yellow if the bar is free.
	/// Two calls in a row: the first shows now, the second once the first has been up for more than
	/// 10 seconds.
	/// </summary>
	public void SetMessage(string text, bool permanent = false)
	{
		if (permanent)
		{
			_permanentMessage = text;
			
			// While a temporary message is up, the new permanent text waits; Update shows it when
			// that message expires.
			if (_lastMessageTime == 0)
			{
				// message color
				_hudMessage.getChildByName<TextField>("message").textFormat.color = Color.white;
				
				_hudMessage.getChildByName<TextField>("message").text = _permanentMessage;
			}
		}
		else
		{
			_messagesQueue.Enqueue(text);
			
			if (_lastMessageTime == 0)
			{
				// message color
				_hudMessage.getChildByName<TextField>("message").textFormat.color = Color.yellow;
				
				_hudMessage.getChildByName<TextField>("message").text = _messagesQueue.Dequeue();
				_lastMessageTime = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Opens the three-button choice popup. Game.splitIntoVars gives vars[0] as the prompt text id;
	/// each later entry is both a button label id and the callback run when it is picked, and the
	/// clip frame equals the choice count.
	/// </summary>
	public void SetPopupChoice3(string param)
	{
		SoundManager2.GOPlaySound("20-ouverture popup");

		_game.pause = true;
		
		string[] vars = Game.splitIntoVars(param);
		int nbChoices = vars.Length - 1;
		_popupChoices = new List<string>();

		_hudPopupChoice3.gotoAndStop(nbChoices);
		_hudPopupChoice3.getChildByName<TextField>("description").text = ScenarioManager.GetTextById(vars[0]);
		
		// Listeners go only to buttons that get a choice; OnButtonChoiceOKClick later removes them
		// from the visible buttons.
		for (int i = 1; i <= nbChoices; i++)
		{
			_popupChoices.Add(vars[i]);
			MovieClip btnChoice = _hudPopupChoice3.getChildByName<MovieClip>("btnChoice" + i);
			btnChoice.gotoAndStop(1);
			btnChoice.getChildByName<TextField>("txt").text = ScenarioManager.GetTextById(vars[i]);
			btnChoice.addEventListener(MouseEvent.CLICK, OnButtonChoiceClick);
		}

		MovieClip btnOK = _hudPopupChoice3.getChildByName<MovieClip>("btnOK");
		btnOK.gotoAndStop(1);
		btnOK.mouseChildrenEnabled = false;
		btnOK.addEventListener(MouseEvent.CLICK, OnButtonChoiceOKClick);
		btnOK.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnOK.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_hudPopupChoice3.visible = true;
		_hudPopupChoiceVisible = _hudPopupChoice3;
	}
	
	/// <summary>
	/// Works like SetPopupChoice3, on the two-button clip.
	/// </summary>
	public void SetPopupChoice2(string param)
	{
		SoundManager2.GOPlaySound("20-ouverture popup");

		_game.pause = true;
		
		string[] vars = Game.splitIntoVars(param);
		int nbChoices = vars.Length - 1;
		_popupChoices = new List<string>();

		_hudPopupChoice2.gotoAndStop(nbChoices);
		_hudPopupChoice2.getChildByName<TextField>("description").text = ScenarioManager.GetTextById(vars[0]);
		
		for (int i = 1; i <= nbChoices; i++)
		{
			_popupChoices.Add(vars[i]);
			MovieClip btnChoice = _hudPopupChoice2.getChildByName<MovieClip>("btnChoice" + i);
			btnChoice.gotoAndStop(1);
			btnChoice.getChildByName<TextField>("txt").text = ScenarioManager.GetTextById(vars[i]);
			btnChoice.addEventListener(MouseEvent.CLICK, OnButtonChoiceClick);
		}

		MovieClip btnOK = _hudPopupChoice2.getChildByName<MovieClip>("btnOK");
		btnOK.gotoAndStop(1);
		btnOK.mouseChildrenEnabled = false;
		btnOK.addEventListener(MouseEvent.CLICK, OnButtonChoiceOKClick);
		btnOK.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnOK.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_hudPopupChoice2.visible = true;
		_hudPopupChoiceVisible = _hudPopupChoice2;
	}
	
	/// <summary>
	/// Resets the other buttons to frame 1, highlights the clicked one on frame 2 and takes the
	/// choice from the last digit of its name: btnChoice2 gives index 2 and _popupChoices[1].
	/// </summary>
	private void OnButtonChoiceClick(CEvent e)
	{
		SoundManager2.GOPlaySound("23-Bouton appuyé");

		_choice = null;

		for (int i = 1; i <= 3; i++)
		{
			MovieClip btnChoice = _hudPopupChoiceVisible.getChildByName<MovieClip>("btnChoice" + i);
			if (btnChoice != null && btnChoice.visible)
			{
				btnChoice.gotoAndStop(1);
			}
		}
		
		string buttonName = (e.currentTarget as MovieClip).name;
		_hudPopupChoiceVisible.getChildByName<MovieClip>(buttonName).gotoAndStop(2);
		
		int index = int.Parse(buttonName.Substring(buttonName.Length - 1));
		_choice = _popupChoices[index - 1];
	}
	
	/// <summary>
	/// Does nothing until a choice is picked; then it removes the popup's listeners, hides it,
	/// resumes and runs the chosen id as a callback.
	/// </summary>
	private void OnButtonChoiceOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		if (_choice != null)
		{
			// choice
			for (int i = 1; i <= 3; i++)
			{
				MovieClip btnChoice = _hudPopupChoiceVisible.getChildByName<MovieClip>("btnChoice" + i);
				if (btnChoice != null && btnChoice.visible)
				{
					btnChoice.removeEventListener(MouseEvent.CLICK, OnButtonChoiceClick);
				}
			}

			MovieClip btnOK = _hudPopupChoiceVisible.getChildByName<MovieClip>("btnOK");
			btnOK.removeEventListener(MouseEvent.CLICK, OnButtonChoiceOKClick);
			btnOK.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
			btnOK.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

			// hide popup
			_hudPopupChoiceVisible.visible = false;
			_game.pause = false;

			// exec callback
			_game.execCallback(_choice);

			_choice = null;
		}
	}

	/// <summary>
	/// Opens the activity popup with buttons in two columns: rows = ceil(choices / 2), so 5
	/// activities give 2 + 1 = 3 rows, frame 3 and buttons 1 to 6, with the sixth hidden.
	/// </summary>
	public void SetPopupActivity(string param)
	{
		SoundManager2.GOPlaySound("20-ouverture popup");

		_game.pause = true;
		
		string[] vars = Game.splitIntoVars(param);
		int nbChoices = vars.Length - 1;
		_popupActivities = new List<Activity>();

		int numRows = ((nbChoices / 2) + (nbChoices % 2));
		_hudPopupActivity.gotoAndStop(numRows);
		_hudPopupActivity.getChildByName<TextField>("description").text = ScenarioManager.GetTextById(vars[0]);

		for (int i = 0; i < (numRows * 2); i++)
		{
			MovieClip btnChoice = _hudPopupActivity.getChildByName<MovieClip>("btnChoice" + (i + 1));
			// vars[0] is the description text id, so choice i is read from vars[i + 1].
			if (i < vars.Length - 1)
			{
				// Each id is resolved to an activity, and that activity's name labels the button.
				Activity activity = ActivitiesManager.getActivityById(vars[i + 1]);
				_popupActivities.Add(activity);
				btnChoice.gotoAndStop(1);
				btnChoice.getChildByName<TextField>("txt").text = activity.name;
				btnChoice.addEventListener(MouseEvent.CLICK, OnButtonActivityClick);
				btnChoice.visible = true;
			}
			else
			{
				btnChoice.visible = false;
			}
		}

		MovieClip btnOK = _hudPopupActivity.getChildByName<MovieClip>("btnOK");
		btnOK.gotoAndStop(1);
		btnOK.mouseChildrenEnabled = false;
		btnOK.addEventListener(MouseEvent.CLICK, OnButtonActivityOKClick);
		btnOK.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnOK.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		MovieClip btnCancel = _hudPopupActivity.getChildByName<MovieClip>("btnCancel");
		btnCancel.gotoAndStop(1);
		btnCancel.mouseChildrenEnabled = false;
		btnCancel.addEventListener(MouseEvent.CLICK, OnButtonActivityCancelClick);
		btnCancel.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnCancel.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_hudPopupActivity.visible = true;
	}
	
	/// <summary>
	/// Highlights the clicked button and finds its activity by the label text; if two activities
	/// share a name, Find returns the first.
	/// </summary>
	private void OnButtonActivityClick(CEvent e)
	{
		SoundManager2.GOPlaySound("23-Bouton appuyé");

		_choice = null;

		// Six buttons cover the three-row maximum; hidden or missing ones are skipped.
		for (int i = 1; i <= 6; i++)
		{
			MovieClip btnChoice = _hudPopupActivity.getChildByName<MovieClip>("btnChoice" + i);
			if (btnChoice != null && btnChoice.visible)
			{
				btnChoice.gotoAndStop(1);
			}
		}
		
		string buttonName = (e.currentTarget as MovieClip).name;
		_hudPopupActivity.getChildByName<MovieClip>(buttonName).gotoAndStop(2);
		
		string activityName = (e.currentTarget as MovieClip).getChildByName<TextField>("txt").text;
		_choice = _popupActivities.Find(obj => obj.name == activityName).id;
	}
	
	/// <summary>
	/// Needs a selection; then it detaches the popup's listeners, hides it, resumes and starts the
	/// chosen activity through the game.
	/// </summary>
	private void OnButtonActivityOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		if (_choice != null)
		{
			// choices
			for (int i = 1; i <= 6; i++)
			{
				MovieClip btnChoice = _hudPopupActivity.getChildByName<MovieClip>("btnChoice" + i);
				if (btnChoice != null && btnChoice.visible)
				{
					btnChoice.removeEventListener(MouseEvent.CLICK, OnButtonActivityClick);
				}
			}

			// btn OK
			MovieClip btnOK = _hudPopupActivity.getChildByName<MovieClip>("btnOK");
			btnOK.removeEventListener(MouseEvent.CLICK, OnButtonActivityOKClick);
			btnOK.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
			btnOK.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

			// btn cancel
			MovieClip btnCancel = _hudPopupActivity.getChildByName<MovieClip>("btnCancel");
			btnCancel.removeEventListener(MouseEvent.CLICK, OnButtonActivityCancelClick);
			btnCancel.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
			btnCancel.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

			// hide popup
			_hudPopupActivity.visible = false;
			_game.pause = false;

			// do activity
			_game.DoActivity(_choice);

			_choice = null;
			_popupActivities = null;
		}
	}
	
	/// <summary>
	/// Detaches the same listeners as OK, so the next SetPopupActivity starts without leftovers,
	/// and drops the selection without starting an activity.
	/// </summary>
	private void OnButtonActivityCancelClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		// choices
		for (int i = 1; i <= 6; i++)
		{
			MovieClip btnChoice = _hudPopupActivity.getChildByName<MovieClip>("btnChoice" + i);
			if (btnChoice != null && btnChoice.visible)
			{
				btnChoice.removeEventListener(MouseEvent.CLICK, OnButtonActivityClick);
			}
		}
		
		// btn OK
		MovieClip btnOK = _hudPopupActivity.getChildByName<MovieClip>("btnOK");
		btnOK.removeEventListener(MouseEvent.CLICK, OnButtonActivityOKClick);
		btnOK.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnOK.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		// btn cancel
		MovieClip btnCancel = _hudPopupActivity.getChildByName<MovieClip>("btnCancel");
		btnCancel.removeEventListener(MouseEvent.CLICK, OnButtonActivityCancelClick);
		btnCancel.removeEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnCancel.removeEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		// hide popup
		_hudPopupActivity.visible = false;
		_game.pause = false;

		// reset
		_choice = null;
		_popupActivities = null;
	}

	/// <summary>
	/// Ends the scenario: updates and saves the scenario record, may unlock the next scenario and
	/// sends stats, then shows the game over popup with its buttons hidden for four seconds.
	/// </summary>
	public void SetGameOver(string text, string result)
	{
		SoundManager2.PlayMusic(false);
		_game.tutoEnabled = false;
		_gameoverResult = result;
		_game.currentScenario.played = true;

		// A full success is recorded once; the next scenario is added only when the current one is
		// the player's latest. E.g. with two scenarios owned and this one being SCENARIO_02,
		// SCENARIO_03 is added if the catalogue holds at least three.
		if (result == Constants.GAMEOVER_SUCCESS)
		{
			if (_game.currentScenario.success != Constants.GAMEOVER_SUCCESS)
			{
				_game.currentScenario.success = Constants.GAMEOVER_SUCCESS;
				_game.currentScenario.newlySuccess = true;

				int scenariosCount = _game.currentPlayer.scenarios.Count;
				if (_game.currentScenario.id == _game.currentPlayer.scenarios[scenariosCount - 1].id && scenariosCount + 1 <= ScenariosManager.scenarios.scenarios.Count)
				{
					_game.currentPlayer.scenarios.Add(new DataScenario("SCENARIO_0" + (scenariosCount + 1)));
				}
			}
		}
		else if (result == Constants.GAMEOVER_SUCCESS_AVERAGE)
		{
			// An average result is stored unless a full success already exists, with its own
			// latest-scenario unlock check.
			if (_game.currentScenario.success != Constants.GAMEOVER_SUCCESS)
			{
				_game.currentScenario.success = Constants.GAMEOVER_SUCCESS_AVERAGE;
				_game.currentScenario.newlySuccess = true;

				int scenariosCount = _game.currentPlayer.scenarios.Count;
				if (_game.currentScenario.id == _game.currentPlayer.scenarios[scenariosCount - 1].id && scenariosCount + 1 < ScenariosManager.scenarios.scenarios.Count)
				{
					_game.currentPlayer.scenarios.Add(new DataScenario("SCENARIO_0" + (scenariosCount + 1)));
				}
			}
		}
		else if (_game.currentScenario.success == null)
		{
			_game.currentScenario.success = result;
		}

		// Objectives are saved and sent only for results other than a failure; GameData.Save runs
		// for every result.
		if (result != Constants.GAMEOVER_FAILED)
		{
			_game.currentScenario.SaveCurrentObjectives();
			StartCoroutine(DatabaseManager.instance.AddScenarioDetailedStat(_game.currentScenario.id, _game.currentScenario.GetSavedObjectivesToJsonNode().ToString()));
		}

		GameData.Save();

		if (result == Constants.GAMEOVER_FAILED)
		{
			StartCoroutine(DatabaseManager.instance.AddScenarioGameOverStat(_game.currentScenario.id));
			SoundManager2.GOPlaySound("29-perdu");
			
			// Icon frames: 1 for failure, 2 for average, 3 for success; the failure and success
			// icons play their inner clip to the end at 24 frames a second.
			_hudPopupGameOver.getChildByName<MovieClip>("icon").gotoAndStop(1);
			MovieClip gameover = _hudPopupGameOver.getChildByName<MovieClip>("icon").getChildByName<MovieClip>("gameover");
			gameover.gotoAndStop(1);
			Hashtable parameters = new Hashtable();
			parameters.Add("time", gameover.totalFrames / 24.0f);
			parameters.Add("gotoAndStop", gameover.totalFrames);
			Tweener.addTween(gameover, parameters);
		}
		else if (result == Constants.GAMEOVER_SUCCESS_AVERAGE)
		{
			SoundManager2.GOPlaySound("28-gagné");
			_hudPopupGameOver.getChildByName<MovieClip>("icon").gotoAndStop(2);
		}
		else
		{
			SoundManager2.GOPlaySound("28-gagné");
			
			_hudPopupGameOver.getChildByName<MovieClip>("icon").gotoAndStop(3);
			MovieClip star = _hudPopupGameOver.getChildByName<MovieClip>("icon").getChildByName<MovieClip>("star");
			star.gotoAndStop(1);
			Hashtable parameters = new Hashtable();
			parameters.Add("time", star.totalFrames / 24.0f);
			parameters.Add("gotoAndStop", star.totalFrames);
			Tweener.addTween(star, parameters);
		}

		_game.pause = true;
		_hudPopupGameOver.gotoAndStop(1);
		_hudPopupGameOver.getChildByName<TextField>("description").text = text;
		int numLines = (int)Math.Round(_hudPopupGameOver.getChildByName<TextField>("description").numLines);
		_hudPopupGameOver.gotoAndStop(numLines);
		_hudPopupGameOver.getChildByName<TextField>("description").text = text;
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").visible = false;
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").visible = false;
		_hudPopupGameOver.visible = true;

		// A tween with no property serves as a four-second timer before OnGameOverShown shows the
		// buttons.
		Hashtable parameters2 = new Hashtable();
		parameters2.Add("time", 4.0);
		parameters2.Add("onCompleteGameObject", gameObject);
		parameters2.Add("onCompleteGameMethod", "OnGameOverShown");
		Tweener.addTween(_hudPopupGameOver, parameters2);
	}
	
	/// <summary>
	/// Replay appears unless the result was a full success; Quit reads "Suivant" after a success or
	/// average result and "Menu" after a failure.
	/// </summary>
	private void OnGameOverShown()
	{
		_hudPopupGameOver.getChildByName<MovieClip>("btnReplay").visible = (_gameoverResult != Constants.GAMEOVER_SUCCESS);
		_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").visible = true;
		
		if (_gameoverResult != Constants.GAMEOVER_FAILED)
		{
			_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").getChildByName<TextField>("textfield").text = "Suivant";
		}
		else
		{
			_hudPopupGameOver.getChildByName<MovieClip>("btnQuit").getChildByName<TextField>("textfield").text = "Menu";
		}
	}
	
	private void OnButtonReplayClick(CEvent e)
	{
		_hudPopupGameOver.visible = false;
		_game.replayGame = true;
		Hide(Constants.SCREEN_SCENARIO);
	}
	
	/// <summary>
	/// A failure returns straight to the scenario screen; other results first show the recap
	/// conclusion, whose OK then goes there.
	/// </summary>
	private void OnButtonQuitClick(CEvent e)
	{
		_hudPopupGameOver.visible = false;
		_game.replayGame = false;
		
		if (_gameoverResult == Constants.GAMEOVER_FAILED)
		{
			SoundManager2.ChangeMusic("eltatec-loop");
			Hide(Constants.SCREEN_SCENARIO);
		}
		else
		{
			SetPopupConclusion(ScenarioManager.GetTextById("TEXT_RECAP"));
		}
	}

	/// <summary>
	/// Resets the conclusion popup to its designed layout, sets the text and, if the text's height
	/// changed, resizes the background and recentres. E.g. a 160-high text scales the background by
	/// (160 + 85) / 330 ≈ 0.74.
	/// </summary>
	public void SetPopupConclusion(string value)
	{
		SoundManager2.GOPlaySound("21-ouverture popup importante");

		_game.pause = true;

		_hudPopupConclusion.y = 287 * _heightRatio;
		_hudPopupConclusion.getChildByName<MovieClip>("background").scaleY = 1;
		_hudPopupConclusion.getChildByName<MovieClip>("btnOK").y = 161;
		TextField popupText = _hudPopupConclusion.getChildByName<TextField>("description");
		float oldHeight = _conclusionTextHeight;
		popupText.text = value;
		// The layout is recalculated only when the new text's height differs from the design's.
		float delta = oldHeight - popupText.height;
		if (delta != 0)
		{
			_hudPopupConclusion.getChildByName<MovieClip>("background").scaleY = (popupText.height + 85) / 330;
			// Puts the OK button's centre on the background's bottom edge.
			_hudPopupConclusion.getChildByName<MovieClip>("btnOK").y = _hudPopupConclusion.getChildByName<MovieClip>("background").y + _hudPopupConclusion.getChildByName<MovieClip>("background").height - _hudPopupConclusion.getChildByName<MovieClip>("btnOK").height / 2;
			// Shifts the popup down by half of whatever room its new height leaves in 372,
			// centring it in that band.
			_hudPopupConclusion.y += (372 - _hudPopupConclusion.height) / 2;
		}
		_hudPopupConclusion.visible = true;
	}

	private void OnConclusionButtonOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup");

		_hudPopupConclusion.visible = false;
		SoundManager2.ChangeMusic("eltatec-loop");
		Hide(Constants.SCREEN_SCENARIO);
	}

	public void SetPlayerName(string value)
	{
		_hudPlayerName.getChildByName<TextField>("input").text = value;
	}

	/// <summary>
	/// Jumps to frame day + 1, so day 0 shows frame 1, then zooms in from double size while fading
	/// in over a second; OnPopupNewDayShown holds it 2 seconds and fades it out over 2, then
	/// ClosePopupNewDay hides it.
	/// </summary>
	public void SetPopupNewDay(int day)
	{
		SoundManager2.GOPlaySound("26-nouveau jour");

		_hudPopupNewDay.gotoAndStop(day + 1);
		
		_hudPopupNewDay.alpha = 0;
		_hudPopupNewDay.scaleX = _hudPopupNewDay.scaleY = 2;
		_hudPopupNewDay.visible = true;

		// bubble movies in
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 1);
		parameters.Add("alpha", 1);
		parameters.Add("scaleX", 1);
		parameters.Add("scaleY", 1);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "OnPopupNewDayShown");
		Tweener.addTween(_hudPopupNewDay, parameters);
	}

	private void OnPopupNewDayShown()
	{
		// bubble movies in
		Hashtable parameters = new Hashtable();
		parameters.Add("delay", 2);
		parameters.Add("time", 2);
		parameters.Add("alpha", 0);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "ClosePopupNewDay");
		Tweener.addTween(_hudPopupNewDay, parameters);
	}

	private void ClosePopupNewDay()
	{
		_hudPopupNewDay.visible = false;
	}
	
	/// <summary>
	/// Maps seconds to a clock frame by ×5/9 rounded up: 1 second gives frame 1 and 3 seconds give
	/// frame 2 (1.67 rounded up).
	/// </summary>
	public void SetTime(float seconds)
	{
		int value = (int)Mathf.Ceil(seconds * (5 / 9.0f));
		
		// set time in clock
		_hudTime.getChildByName<MovieClip>("dayTime").gotoAndStop(value);
		_hudTime.getChildByName<MovieClip>("dayTime").getChildByName<MovieClip>("anim").gotoAndStop(value);
	}
	
	/// <summary>
	/// Maps a step count to a clock frame by ×50/3 rounded up: 1 gives frame 17 and 2 gives frame
	/// 34.
	/// </summary>
	public void SetDayTime(int value)
	{
		value = (int)Mathf.Ceil(value * (50 / 3.0f));

		// set time in clock
		_hudTime.getChildByName<MovieClip>("dayTime").gotoAndStop(value);
		_hudTime.getChildByName<MovieClip>("dayTime").getChildByName<MovieClip>("anim").gotoAndStop(value);
	}

	/// <summary>
	/// Steps a day frame back by one, wrapping 1 to 7; inputs from 2 to 7 just drop by one.
	/// </summary>
	private int decDay(int index)
	{
		index--;
		
		if (index == 0)
		{
			index = 7 + index;
		}
		
		return index;
	}

	/// <summary>
	/// Slides the days strip to its last frame over totalFrames / 24 seconds with day7 hidden, then
	/// OnCompleteAnimDays relabels it; value 0 also bumps the week and drops its label in from 50
	/// pixels above.
	/// </summary>
	public void AnimDays(int value)
	{
		_hudTimeDays.gotoAndStop(1);

		_hudTimeDay7.alpha = 0;
		
		Hashtable parameters = new Hashtable();
		parameters.Add("time", _hudTimeDays.totalFrames / 24.0f);
		parameters.Add("gotoAndStop", _hudTimeDays.totalFrames);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "OnCompleteAnimDays");
		parameters.Add("onCompleteGameObjectParams", value);
		Tweener.addTween(_hudTimeDays, parameters);

		if (value == 0)
		{
			_weekValue++;
			MovieClip week = _hudTime.getChildByName<MovieClip>("currentWeek");
			float posY = week.y;
			week.y -= 50;
			week.getChildByName<TextField>("input").text = "Semaine " + _weekValue;
			
			Hashtable parameters2 = new Hashtable();
			parameters2.Add("time", _hudTimeDays.totalFrames / 24.0f);
			parameters2.Add("y", posY);
			Tweener.addTween(week, parameters2);
		}
	}
	
	/// <summary>
	/// Waits half a second after the slide, then rewinds and relabels the strip through SetDay.
	/// </summary>
	private IEnumerator OnCompleteAnimDays(int value)
	{
		yield return new WaitForSeconds(0.5f);
		
		SetDay(value);
	}
	
	/// <summary>
	/// Rewinds the strip and labels the slots backwards from day7 = value + 1, wrapping 1 to 7.
	/// E.g. value 2: day7 3, day6 2, day5 1, day4 7, day3 6, day2 5, day1 4; day7bis copies day7
	/// and dayNew copies day1.
	/// </summary>
	public void SetDay(int value)
	{
		_hudTimeDays.gotoAndStop(1);

		_hudTimeDay7.alpha = 1;
		
		int day = value + 1;
		_hudTimeDay7.gotoAndStop(day);
		_hudTimeDay7bis.gotoAndStop(day);
		day = decDay(day);
		_hudTimeDay6.gotoAndStop(day);
		day = decDay(day);
		_hudTimeDay5.gotoAndStop(day);
		day = decDay(day);
		_hudTimeDay4.gotoAndStop(day);
		day = decDay(day);
		_hudTimeDay3.gotoAndStop(day);
		day = decDay(day);
		_hudTimeDay2.gotoAndStop(day);
		day = decDay(day);
		_hudTimeDay1.gotoAndStop(day);
		_hudTimeDayNew.gotoAndStop(day);
	}
	
	/// <summary>
	/// value is zero-based: 0 shows "Semaine 1", and storing value + 1 lets AnimDays count on from
	/// it.
	/// </summary>
	public void SetWeek(int value)
	{
		_hudTime.getChildByName<MovieClip>("currentWeek").getChildByName<TextField>("input").text = "Semaine " + (value + 1);
		_weekValue = value + 1;
	}
	
	/// <summary>
	/// Clamps value to 0..20 and maps it onto the gauge frames: 10 on a 100-frame gauge targets
	/// frame 50.
	/// </summary>
	public void SetHealth(int value, bool animate)
	{
		if (value > 20)
		{
			value = 20;
		}
		else if (value < 0)
		{
			value = 0;
		}
		
		float targetFrame = (value / 20.0f) * _hudHealth.totalFrames;
		
		// Without animation, a zero-length tween still sets the frame.
		if (!animate)
		{
			Hashtable parameters = new Hashtable();
			parameters.Add("time", 0);
			parameters.Add("gotoAndStop", targetFrame);
			Tweener.addTween(_hudHealth, parameters);
		}
		else
		{
			// Moving up plays the positive sound; otherwise the clamped value decides, with 20
			// positive and any other value negative.
			if (targetFrame > _hudHealth.currentFrame)
			{
				SoundManager2.GOPlaySound("17-Jauge positif");
			}
			else if (value == 20)
			{
				// possible quand on enleve la drogue
				SoundManager2.GOPlaySound("17-Jauge positif");
			}
			else if (value == 0)
			{
				// possible quand on ne fait rien ou que l'on prend de la drogue			
				SoundManager2.GOPlaySound("19-Jauge négatif");
			}
			else
			{
				SoundManager2.GOPlaySound("19-Jauge négatif");
			}
			
			Hashtable parameters = new Hashtable();
			parameters.Add("time", 1);
			parameters.Add("gotoAndStop", targetFrame);
			Tweener.addTween(_hudHealth, parameters);
		}
	}

	/// <summary>
	/// x and y are stage coordinates used as given, without the ratios; Update hides the tooltip
	/// whenever the game is paused.
	/// </summary>
	public void ShowActivityName(float x, float y, string text)
	{
		_hudActivityName.x = x;
		_hudActivityName.y = y;
		_hudActivityName.getChildByName<TextField>("txt").text = text;
		_hudActivityName.visible = true;
	}
	
	public void HideActivityName()
	{
		_hudActivityName.visible = false;
	}

	/// <summary>
	/// Runs only while the HUD is shown: it drives the tutorial, expires temporary messages and
	/// hides the tooltip during pauses.
	/// </summary>
	private void Update()
	{
		if (!_hudShown) return;
		
		// check tuto
		if (_game.tutoEnabled && _hudTuto.visible)
		{
			// While a tutorial bubble is up the game is forced paused every frame; each mouse
			// release hides the bubble, advances the step and reveals the next part of the HUD.
			_game.pause = true;
			
			if (Input.GetMouseButtonUp(0))
			{
				_hudTuto.visible = false;
				_tutoStep++;
				
				// next tuto
				switch (_tutoStep)
				{
					// Step 2 opens the first goal from TEXT_GOAL_1 before showing its bubble.
					case 2:
						// goal
						string text = ScenarioManager.scenario.texts.Find(obj => obj.id == "TEXT_GOAL_1").data;
						OpenGoal(text);
						ShowNextTuto();
						break;
					case 3:
						// activities
						_hudActivities.visible = true;
						ShowNextTuto();
						// The text is written after ShowNextTuto has moved the clip to this step's
						// frame.
						_hudTuto.getChildByName<MovieClip>("popup").getChildByName<TextField>("txt").text = "Le défi à relever est de choisir la bonne activité parmi celles qui sont disponibles dans ces roues.\nRéfléchissez bien à chaque situation afin de faire le bon choix.";
						break;
					case 4:
						// activity info
						ShowNextTuto();
						break;
					case 5:
						// time and player name
						_hudTime.visible = true;
						_hudPlayerName.visible = true;
						ShowNextTuto();
						break;
					case 6:
						// health
						_hudHealth.visible = true;
						ShowNextTuto();
						break;
				}
				
				// 'commencer le scenario'
				if (_tutoStep > 6)
				{
					// The release after step 6 makes the step 7, which ends the tutorial and
					// starts the scenario; SetTutoActivities works from then on.
					_hudTuto.visible = false;
					
					// start
					_game.StartScenario();
				}
			}
		}
		
		// Once a temporary message has been up longer than _messageDisplayTime, the permanent text
		// returns in white; if another message is queued, it replaces that at once in yellow with
		// a new start time.
		if (_lastMessageTime != 0 && Time.time - _lastMessageTime > _messageDisplayTime)
		{
			// message color
			_hudMessage.getChildByName<TextField>("message").textFormat.color = Color.white;
			
			_hudMessage.getChildByName<TextField>("message").text = _permanentMessage;
			_lastMessageTime = 0;
			
			if (_messagesQueue.Count >= 1)
			{
				// message color
				_hudMessage.getChildByName<TextField>("message").textFormat.color = Color.yellow;
				
				_hudMessage.getChildByName<TextField>("message").text = _messagesQueue.Dequeue();
				_lastMessageTime = Time.time;
			}
		}
		
		// hide activity name if paused for any reason
		if (_game.pause)
		{
			HideActivityName();
		}
	}

	/// <summary>
	/// Text waiting to appear once the message bar has faded out.
	/// </summary>
	private string _textSwitching;
	
	/// <summary>
	/// Fades the message bar out over half a second; OnMessageSwitched then swaps the text and
	/// fades the bar back in over another half second.
	/// </summary>
	private void SwitchMessage(string text)
	{
		_textSwitching = text;
		
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.5);
		parameters.Add("alpha", 0);
		parameters.Add("onCompleteGameObject", gameObject);
		parameters.Add("onCompleteGameMethod", "OnMessageSwitched");
		Tweener.addTween(_hudMessage, parameters);
	}
	
	private void OnMessageSwitched()
	{
		_hudMessage.getChildByName<TextField>("message").text = _textSwitching;
		
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 0.5);
		parameters.Add("alpha", 1);
		Tweener.addTween(_hudMessage, parameters);
	}
}
