/*
 * Drives one activity wheel. SetClip wires the wheel's child clips and mouse handlers, and
 * SetActivities fills three icon slots either at once or through a spin. The handlers play sounds,
 * show activity names and start activities through Game. Each handler except the shuffle leave
 * handler ignores input while the wheel clip animates, a scene plays or the game is paused. The
 * wheel's category comes from the GameObject name, which SetClip copies from the clip. SetClip
 * must run before any event, and SetActivities before any button is used.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wheel activity.
/// </summary>
public class WheelActivity : MonoBehaviour
{
	private Game 				_game;
	private ScenesManager 		_scenesManager;
	
	private MovieClip 			_clip;
	/// <summary>
	/// Rotating child that holds the six icons and the visible buttons.
	/// </summary>
	private MovieClip 			_wheelIcons;
	
	/// <summary>
	/// Visible buttons inside the rotating wheel; only their frame changes (1 normal, 2 hovered).
	/// </summary>
	private MovieClip 			_button1;
	private MovieClip 			_button2;
	private MovieClip 			_button3;
	
	/// <summary>
	/// Same-named buttons that are direct children of _clip; they carry the listeners, and the
	/// handlers compare currentTarget against them.
	/// </summary>
	private MovieClip 			_buttonFake1;
	private MovieClip 			_buttonFake2;
	private MovieClip 			_buttonFake3;
	
	private MovieClip 			_mask;
	
	private MovieClip 			_buttonShuffle;
	
	/// <summary>
	/// Makes updateTween swap the icons only once per spin.
	/// </summary>
	private bool				_iconsUpdated;
	
	/// <summary>
	/// The activities.
	/// </summary>
	private List<Activity> 		_activities;
	
	/// <summary>
	/// Set by a shuffle click and cleared, along with the game pause, when the spin tween
	/// completes.
	/// </summary>
	private bool _forceShuffle;
	
	/// <summary>
	/// Gets the clip.
	/// </summary>
	/// <value>The clip.</value>
	public MovieClip clip
	{
		get
		{
			return _clip;
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Find returns null when no object is named "Game", so the GetComponent call would throw.
		_game = GameObject.Find("Game").GetComponent<Game>();
		_scenesManager = GameObject.Find("Game").GetComponent<ScenesManager>();
	}
	
	/// <summary>
	/// Sets the clip.
	/// </summary>
	/// <param name="clip">Clip.</param>
	public void SetClip(MovieClip clip)
	{
		_clip = clip;
		_clip.stop();
		
		// The handlers switch on this name to choose sounds and the shuffle group; any other name
		// gets no sound and an empty group id.
		name = _clip.name;
		
		//get references
		_wheelIcons = _clip.getChildByName<MovieClip>("wheel");
		// Stops icon1 through icon6.
		for (int i = 1; i < 7; i++)
		{
			_wheelIcons.getChildByName<MovieClip>("icon" + i).stop();
		}
		
		_button1 = _wheelIcons.getChildByName<MovieClip>("button1");
		_button2 = _wheelIcons.getChildByName<MovieClip>("button2");
		_button3 = _wheelIcons.getChildByName<MovieClip>("button3");
		
		_buttonFake1 = _clip.getChildByName<MovieClip>("button1");
		_buttonFake2 = _clip.getChildByName<MovieClip>("button2");
		_buttonFake3 = _clip.getChildByName<MovieClip>("button3");
		
		InitButton(_button1, _buttonFake1);
		InitButton(_button2, _buttonFake2);
		InitButton(_button3, _buttonFake3);
		
		_buttonShuffle = _clip.getChildByName<MovieClip>("btnShuffle");
		_buttonShuffle.gotoAndStop(1);
		// The children are excluded from mouse interaction, so the shuffle clip itself handles the
		// events.
		_buttonShuffle.mouseChildrenEnabled = false;
		_buttonShuffle.addEventListener(MouseEvent.CLICK, OnButtonShuffleClick);
		_buttonShuffle.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonShuffleEnter);
		_buttonShuffle.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonShuffleLeave);
		
		MovieClip header = _clip.getChildByName<MovieClip>("header");
		// Keeps the header from intercepting mouse events.
		header.mouseEnabled = false;
	}
	
	/// <summary>
	/// Inits the button.
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="buttonFake">Button fake.</param>
	private void InitButton(MovieClip button, MovieClip buttonFake)
	{
		button.stop();
		
		buttonFake.addEventListener(MouseEvent.CLICK, OnButtonClick);
		buttonFake.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		buttonFake.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
	}
	
	/// <summary>
	/// Raises the button click event.
	/// </summary>
	/// <param name="e">E.</param>
	private void OnButtonClick(CEvent e)
	{
		if (_clip.isPlaying)
			return;
			
		if (_game.pause)
			return;
		
		switch (name)
		{
		case "wheelConsultation":
			SoundManager2.GOPlaySound("06-Choix activité 001");
			break;
		case "wheelTreatments":
			SoundManager2.GOPlaySound("07-Choix activité 002");
			break;
		case "wheelHobbies":
			SoundManager2.GOPlaySound("08-Choix activité 003");
			break;
		case "wheelQuotidian":
			SoundManager2.GOPlaySound("09-Choix activité 004");
			break;
		}
		
		_game.hud.HideGoals();
		_game.hud.HideTutoActivities();
		
		MovieClip button = (e.currentTarget as MovieClip);
		
		// While a scene plays, the click still plays its sound and hides the HUD panels but starts
		// no activity.
		if (!_scenesManager.scenePlaying)
		{
			if (button == _buttonFake1)
			{
				// Returns the button to its normal frame, since hovering left it on frame 2.
				_button1.gotoAndStop(1);
				_game.hud.HideActivityName();
				// Needs _activities to hold at least three entries; slots 1 to 3 map to indexes 0
				// to 2.
				_game.DoActivity(_activities[0].id);
			}
			else if (button == _buttonFake2)
			{
				_button2.gotoAndStop(1);
				_game.hud.HideActivityName();
				_game.DoActivity(_activities[1].id);
			}
			else if (button == _buttonFake3)
			{
				_button3.gotoAndStop(1);
				_game.hud.HideActivityName();
				_game.DoActivity(_activities[2].id);
			}
		}
	}
	
	/// <summary>
	/// Raises the button enter event.
	/// </summary>
	/// <param name="e">E.</param>
	private void OnButtonEnter(CEvent e)
	{
		if (_clip.isPlaying)
			return;
		
		if (_scenesManager.scenePlaying)
			return;
		
		if (_game.pause)
			return;
			
		switch (name)
		{
		case "wheelConsultation":
			SoundManager2.GOPlaySound("02-Survol activité 001");
			break;
		case "wheelTreatments":
			SoundManager2.GOPlaySound("03-Survol activité 002");
			break;
		case "wheelHobbies":
			SoundManager2.GOPlaySound("04-Survol activité 003");
			break;
		case "wheelQuotidian":
			SoundManager2.GOPlaySound("05-Survol activité 004");
			break;
		}
			
		MovieClip button = (e.currentTarget as MovieClip);
		
		if (button == _buttonFake1)
		{
			_button1.gotoAndStop(2);
			// Offsets are in wheel-local coordinates and are converted to stage space: left
			// (-162,-65), top (-2,-105), right (162,-65).
			Vector2 pos = _clip.localToGlobal(new Vector2(-162.0f, -65.0f));
			_game.hud.ShowActivityName(pos.x, pos.y, _activities[0].name);
		}
		else if (button == _buttonFake2)
		{
			_button2.gotoAndStop(2);
			Vector2 pos = _clip.localToGlobal(new Vector2(-2.0f, -105.0f));
			_game.hud.ShowActivityName(pos.x, pos.y, _activities[1].name);
		}
		else if (button == _buttonFake3)
		{
			_button3.gotoAndStop(2);
			Vector2 pos = _clip.localToGlobal(new Vector2(162.0f, -65.0f));
			_game.hud.ShowActivityName(pos.x, pos.y, _activities[2].name);
		}
	}
	
	/// <summary>
	/// Raises the button leave event.
	/// </summary>
	/// <param name="e">E.</param>
	private void OnButtonLeave(CEvent e)
	{
		if (_clip.isPlaying)
			return;
		
		if (_scenesManager.scenePlaying)
			return;
		
		if (_game.pause)
			return;
			
		MovieClip button = (e.currentTarget as MovieClip);
		
		if (button == _buttonFake1)
		{
			_button1.gotoAndStop(1);
			_game.hud.HideActivityName();
		}
		else if (button == _buttonFake2)
		{
			_button2.gotoAndStop(1);
			_game.hud.HideActivityName();
		}
		else if (button == _buttonFake3)
		{
			_button3.gotoAndStop(1);
			_game.hud.HideActivityName();
		}
	}
	
	private void ShowActivityName(string text)
	{
	}
	
	/// <summary>
	/// Sets the activities.
	/// </summary>
	/// <param name="activities">Activities.</param>
	public void SetActivities(List<Activity> activities, bool animate)
	{
		_activities = activities;
		
		// Without animation the icons are set at once; otherwise updateTween swaps them during the
		// spin.
		if (!animate)
		{
			for (int i = 0; i < 3; i++)
			{	
				// Each activity's id selects the frame of icons 1 to 3.
				_wheelIcons.getChildByName<MovieClip>("icon" + (i+1)).gotoAndStop(activities[i].id);
			}
			// Icons 4 to 6 always show fixed frames 4 to 6; for example, icon5 shows frame 5.
			for (int i = 4; i < 7; i++)
			{
				_wheelIcons.getChildByName<MovieClip>("icon" + i).gotoAndStop(i);
			}
		}
		else
		{
			Play();
		}
	}
	
	/// <summary>
	/// Play this instance.
	/// </summary>
	public void Play()
	{
		SoundManager2.GOPlaySound("10-Rouetourne001");
		
		// OnUpdateClip stops the clip on its last frame, which clears isPlaying and re-enables the
		// handlers.
		_clip.addEventListener(CEvent.ENTER_FRAME, OnUpdateClip);
		_clip.play();
		
		// Resetting to 0 makes every spin run from 0 to 1440 degrees (four turns) over 1.5 s.
		_wheelIcons.rotation = 0.0f;
		
		_iconsUpdated = false;
				
		Hashtable parameters = new Hashtable();
		parameters.Add("time", 1.5f);
		parameters.Add("rotation", 4 * 360);
		// The tweener calls back by method name on this GameObject, so renaming updateTween or
		// completeTween breaks the callbacks.
		parameters.Add("onUpdateGameObject", this.gameObject);
		parameters.Add("onUpdateGameMethod", "updateTween");
		parameters.Add("onCompleteGameObject", this.gameObject);
		parameters.Add("onCompleteGameMethod", "completeTween");
		Tweener.addTween(_wheelIcons, parameters);
	}
	
	/// <summary>
	/// Raises the update tween event.
	/// </summary>
	private void updateTween()
	{
		// The icons are swapped once rotation passes 720 degrees, half of the 1440-degree target.
		if (_wheelIcons.rotation > 360 * 2.0f && !_iconsUpdated)
		{
			_iconsUpdated = true;
			for (int i = 0; i < 3; i++)
			{	
				_wheelIcons.getChildByName<MovieClip>("icon" + (i+1)).gotoAndStop(_activities[i].id);
			}
			for (int i = 4; i < 7; i++)
			{
				_wheelIcons.getChildByName<MovieClip>("icon" + i).gotoAndStop(i);
			}
		}
	}
	
	/// <summary>
	/// Raises the complete tween event.
	/// </summary>
	private void completeTween()
	{
		// Only a shuffle-triggered spin unpauses; a plain animated SetActivities leaves the pause
		// as it was.
		if (_forceShuffle)
        {
            _forceShuffle = false;
            _game.pause = false;
        }
	}
	
	/// <summary>
	/// Raises the update clip event.
	/// </summary>
	/// <param name="e">E.</param>
	private void OnUpdateClip(CEvent e)
	{
		if (_clip.currentFrame == _clip.totalFrames)
		{
			_clip.stop();
			// Removing the listener makes the check run once per Play.
			_clip.removeEventListener(CEvent.ENTER_FRAME, OnUpdateClip);
		}
	}
	
	private void OnButtonShuffleClick(CEvent e)
	{
		if (_clip.isPlaying)
			return;
		
		if (_scenesManager.scenePlaying)
			return;
			
		if (_game.pause)
			return;
		
		// The pause blocks every guarded handler, this one included, until completeTween clears
		// it.
		_game.pause = true;
		
		_forceShuffle = true;
		
		// Stays empty when the name matches no case.
		string groupId = string.Empty;
		
		switch (name)
		{
		case "wheelConsultation":
			groupId = "SANTE";
			break;
		case "wheelTreatments":
			groupId = "MEDICAMENT";
			break;
		case "wheelHobbies":
			groupId = "LOISIR";
			break;
		case "wheelQuotidian":
			groupId = "VIE";
			break;
		}
		// The activities are drawn and then shuffled for the group before the shuffled result is
		// read back.
		_game.DrawActivities(groupId);
		
		_game.ShuffleActivities(groupId);
		
		// Searches the static Game.shuffledActivities; Find returns null when no group has this
		// id.
		Group group = Game.shuffledActivities.groups.Find(delegate(Group obj) { return obj.id == groupId; });
		
		// Hands the found group to the HUD with the flag set to true.
		_game.UpdateHudActivities(group, true);
		
		(e.currentTarget as MovieClip).gotoAndStop(1);
	}
	
	private void OnButtonShuffleEnter(CEvent e)
	{
		if (_clip.isPlaying)
			return;
		
		if (_scenesManager.scenePlaying)
			return;
			
		if (_game.pause)
			return;
		
		// Plays the hover sound, then shows the shuffle button's hovered frame 2.
		SoundManager2.GOPlaySound("22-Survol bouton");
		
		(e.currentTarget as MovieClip).gotoAndStop(2);
	}
	
	/// <summary>
	/// This handler has no guards, so leaving always restores frame 1, even while paused.
	/// </summary>
	private void OnButtonShuffleLeave(CEvent e)
	{
		(e.currentTarget as MovieClip).gotoAndStop(1);
	}
}
