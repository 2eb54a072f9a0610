/*
 * Drives the front-end menu flow on a Flash-style display stage: logos, title with settings,
 * credits and legal pages, player profile slots, the scenario picker and a report screen. Each
 * Show method builds a new screen clip from an SWF symbol, scales it from an 800x600 layout to the
 * real window, wires mouse listeners and adds it to the stage. Handlers remove that clip and then
 * either call the next Show method or hand control back to Game through its On...Closed methods.
 * Animations and delayed steps run through Tweener, which calls back by method name. Screen state
 * such as the open popup, the chosen index and the last animated button therefore lives in fields
 * shared across those callbacks.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;
using pumpkin.tweener;

public class Screens : MonoBehaviour
{
	/// <summary>
	/// Found by name in Awake. Every transition out of the menus reports back to it, and its
	/// currentPlayer is read and replaced by the profile and scenario screens.
	/// </summary>
	Game _game;
	/// <summary>
	/// Re-read from the overlay camera at the start of each public Show method rather than in
	/// Awake, so it is only valid once one of them has run; Update also reads it.
	/// </summary>
	Stage _stage;

	/// <summary>
	/// Window size divided by the 800x600 design size. It is applied as the scale of every screen
	/// and used to turn stage pointer positions back into layout units; for a 1600x1200 window both
	/// ratios are 2.0.
	/// </summary>
	float _widthRatio;
	float _heightRatio;

	/// <summary>
	/// Full-screen black backdrop added under the logos. It stays on the stage after the logos are
	/// removed and is toggled visible around screen fades.
	/// </summary>
	MovieClip _screenBlack;

	MovieClip _screenLogos;

	MovieClip _screenTitle;
	MovieClip _screenCredits;
	MovieClip _screenMentionsLegales;
	MovieClip _screenTitlePopupSettings;

	MovieClip _screenScenario;
	/// <summary>
	/// The popupConfirm and tooltip children of the current scenario screen; ShowScenario replaces
	/// them each time it builds a new screen.
	/// </summary>
	MovieClip _screenScenarioPopup;
	MovieClip _screenScenarioTooltip;

	MovieClip _screenProfile;
	MovieClip _screenProfilePopupCreate;
	MovieClip _screenProfilePopupDelete;
	MovieClip _screenProfilePopupPassword;
	MovieClip _screenProfilePopupMessage;

	MovieClip _screenReport;

	/// <summary>
	/// One-based scenario number parsed from the clicked button's name. Minus one, it indexes both
	/// the scenario definitions and the player's scenario list, and it is passed to Game when the
	/// screen closes.
	/// </summary>
	int _scenarioIndex;
	/// <summary>
	/// Original colour of the password input text, captured in ShowProfile so that OnPasswordBad
	/// can restore the masked field after it has been tinted red.
	/// </summary>
	Color _colorInput;
	ReportScreen _reportScreen;

	/// <summary>
	/// Guards the Ctrl+Shift+U unlock in Update so it fires once. It is reset when profile creation
	/// starts or when a scenario other than the first is started.
	/// </summary>
	protected bool _cheatCodeUsed = false;
	protected bool _onScenarioScreen = false;

	/// <summary>
	/// Last buttons whose check-mark and unlock animations were started in
	/// OnScreenScenarioButtonsReady. The tween completion callbacks take no arguments, so they read
	/// these fields instead.
	/// </summary>
	MovieClip _buttonSucceeded;
	MovieClip _buttonUnlocked;

	/// <summary>
	/// Resting y positions, in layout units, that ShowBackAndReportButtons snaps the report and
	/// back buttons to before fading them in again.
	/// </summary>
	int _scenarioReportBtnY = 443;
	int _scenarioBackBtnY = 498;

	/// <summary>
	/// One-based profile slot number taken from the last character of a slot button's name. Slots 1
	/// to 7 are player slots and slot 8 is the tutor slot.
	/// </summary>
	int _profileIndex;

	/// <summary>
	/// Runs before any Show method, so both ratios are fixed from the window size at start-up.
	/// Later window changes, such as the fullscreen toggle, do not update them.
	/// </summary>
	void Awake()
	{
		_game = GameObject.Find("Game").GetComponent<Game>();

		_widthRatio = (float)Screen.width / 800.0f;
		_heightRatio = (float)Screen.height / 600.0f;
	}

	public void ShowLogos()
	{
		_stage = MovieClipOverlayCameraBehaviour.instance.stage;
		_onScenarioScreen = false;

		// screen black
		_screenBlack = new MovieClip("SWF/Screens.swf:ScreenBlack");
		_screenBlack.scaleX = _widthRatio;
		_screenBlack.scaleY = _heightRatio;

		// screen logos
		_screenLogos = new MovieClip("SWF/Screens.swf:ScreenLogos");
		_screenLogos.scaleX = _widthRatio;
		_screenLogos.scaleY = _heightRatio;
		_screenLogos.alpha = 1;

		// The black screen is added first so that it sits beneath the logos.
		_stage.addChild(_screenBlack);
		_stage.addChild(_screenLogos);

		// The logo timeline is polled rather than timed: OnUpdateScreenLogos checks on every
		// ENTER_FRAME whether the last frame has been reached.
		_screenLogos.stop();
		_screenLogos.addEventListener(CEvent.ENTER_FRAME, OnUpdateScreenLogos);
		_screenLogos.play();
	}

	void OnUpdateScreenLogos(CEvent e)
	{
		// Reacts only once the timeline reaches its last frame. Stopping the clip and removing the
		// listener first keeps the fade from being started again on later frames.
		if (_screenLogos.currentFrame == _screenLogos.totalFrames)
		{
			_screenLogos.stop();
			_screenLogos.removeEventListener(CEvent.ENTER_FRAME, OnUpdateScreenLogos);

			FadeScreenOut(_screenLogos, OnScreenLogosFaded, 0.7f);
		}
	}

	void OnScreenLogosFaded()
	{
		// Called when the 0.7 s fade-out ends. Only the logo clip is removed; the black backdrop
		// stays for the next screen.
		_stage.removeChild(_screenLogos);

		_game.OnScreenLogosClosed();
	}

	public void ShowTitle()
	{
		_stage = MovieClipOverlayCameraBehaviour.instance.stage;
		_onScenarioScreen = false;

		// screen title
		_screenTitle = new MovieClip("SWF/Screens.swf:ScreenTitle");
		_screenTitle.scaleX = _widthRatio;
		_screenTitle.scaleY = _heightRatio;

		// The intro animation is held on its first frame and the four buttons are hidden until the
		// fade-in completes, so nothing can be clicked while the screen is still transparent.
		// OnScreenTitleShown releases both.
		_screenTitle.getChildByName<MovieClip>("anim").gotoAndStop(1);

		_screenTitle.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_screenTitle.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_screenTitle.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnTitleButtonOKClick);
		_screenTitle.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenTitle.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenTitle.getChildByName<MovieClip>("btnOK").visible = false;

		_screenTitle.getChildByName<MovieClip>("btnQuit").gotoAndStop(1);
		_screenTitle.getChildByName<MovieClip>("btnQuit").mouseChildrenEnabled = false;
		_screenTitle.getChildByName<MovieClip>("btnQuit").addEventListener(MouseEvent.CLICK, OnTitleButtonQuitClick);
		_screenTitle.getChildByName<MovieClip>("btnQuit").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenTitle.getChildByName<MovieClip>("btnQuit").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenTitle.getChildByName<MovieClip>("btnQuit").visible = false;

		_screenTitle.getChildByName<MovieClip>("btnCredits").gotoAndStop(1);
		_screenTitle.getChildByName<MovieClip>("btnCredits").mouseChildrenEnabled = false;
		_screenTitle.getChildByName<MovieClip>("btnCredits").addEventListener(MouseEvent.CLICK, OnTitleButtonCreditsClick);
		_screenTitle.getChildByName<MovieClip>("btnCredits").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenTitle.getChildByName<MovieClip>("btnCredits").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenTitle.getChildByName<MovieClip>("btnCredits").visible = false;

		_screenTitle.getChildByName<MovieClip>("btnSettings").gotoAndStop(1);
		_screenTitle.getChildByName<MovieClip>("btnSettings").mouseChildrenEnabled = false;
		_screenTitle.getChildByName<MovieClip>("btnSettings").addEventListener(MouseEvent.CLICK, OnTitleButtonSettingsClick);
		_screenTitle.getChildByName<MovieClip>("btnSettings").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenTitle.getChildByName<MovieClip>("btnSettings").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenTitle.getChildByName<MovieClip>("btnSettings").visible = false;

		// Version label shown on the title screen.
		_screenTitle.getChildByName<TextField>("version").text = Constants.VERSION_NUMBER;

		// Starts fully transparent; FadeScreenIn tweens alpha to 1 over 0.7 s.
		_screenTitle.alpha = 0;

		_screenTitlePopupSettings = _screenTitle.getChildByName<MovieClip>("popupSettings");

		// Settings buttons use a four-state timeline: frame 1 idle and on, 2 hovered and on, 4
		// idle and off, 5 hovered and off. The starting frame reflects the current setting, so
		// with sound effects off the button starts on frame 4.
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnSound").gotoAndStop(SoundManager2._bFXOn ? 1 : 4);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnSound").mouseChildrenEnabled = false;
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnSound").addEventListener(MouseEvent.CLICK, OnSettingsButtonSoundClick);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnSound").addEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnSound").addEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);

		_screenTitlePopupSettings.getChildByName<MovieClip>("btnMusic").gotoAndStop(SoundManager2._bMusicOn ? 1 : 4);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnMusic").mouseChildrenEnabled = false;
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnMusic").addEventListener(MouseEvent.CLICK, OnSettingsButtonMusicClick);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnMusic").addEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnMusic").addEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);

		// Uses the inverted mapping: frame 1 when windowed and frame 4 when already fullscreen.
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnFullscreen").gotoAndStop(!Screen.fullScreen ? 1 : 4);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnFullscreen").mouseChildrenEnabled = false;
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnFullscreen").addEventListener(MouseEvent.CLICK, OnSettingsButtonFullscreenClick);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnFullscreen").addEventListener(MouseEvent.MOUSE_ENTER, OnSettingsButtonEnter);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnFullscreen").addEventListener(MouseEvent.MOUSE_LEAVE, OnSettingsButtonLeave);

		_screenTitlePopupSettings.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnSettingsButtonOKClick);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenTitlePopupSettings.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_screenTitlePopupSettings.visible = false;

		_stage.addChild(_screenTitle);

		// screen credits
		_screenCredits = new MovieClip("SWF/Credits.swf:ScreenCredits");
		_screenCredits.scaleX = _widthRatio;
		_screenCredits.scaleY = _heightRatio;

		_screenCredits.getChildByName<MovieClip>("btnBack").gotoAndStop(1);
		_screenCredits.getChildByName<MovieClip>("btnBack").mouseChildrenEnabled = false;
		_screenCredits.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.CLICK, OnCreditsButtonBackToTitleClick);
		_screenCredits.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenCredits.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_screenCredits.getChildByName<MovieClip>("btnMentionsLegales").gotoAndStop(1);
		_screenCredits.getChildByName<MovieClip>("btnMentionsLegales").mouseChildrenEnabled = false;
		_screenCredits.getChildByName<MovieClip>("btnMentionsLegales").addEventListener(MouseEvent.CLICK, OnCreditsButtonToMentionsLegalesClick);
		_screenCredits.getChildByName<MovieClip>("btnMentionsLegales").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenCredits.getChildByName<MovieClip>("btnMentionsLegales").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		// Credits and legal notice are added now but kept hidden. The title, credits and legal
		// buttons only swap visibility between them; leaving the title removes these clips.
		_stage.addChild(_screenCredits);

		_screenCredits.visible = false;

		// screen mentions legales
		_screenMentionsLegales = new MovieClip("SWF/Credits.swf:ScreenMentionsLegales");
		_screenMentionsLegales.scaleX = _widthRatio;
		_screenMentionsLegales.scaleY = _heightRatio;

		_screenMentionsLegales.getChildByName<MovieClip>("btnBack").gotoAndStop(1);
		_screenMentionsLegales.getChildByName<MovieClip>("btnBack").mouseChildrenEnabled = false;
		_screenMentionsLegales.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.CLICK, OnMentionsLegalesButtonBackToCreditsClick);
		_screenMentionsLegales.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenMentionsLegales.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_stage.addChild(_screenMentionsLegales);

		_screenMentionsLegales.visible = false;

		// The buttons and the intro animation are enabled only when alpha reaches 1.
		FadeScreenIn(_screenTitle, OnScreenTitleShown);
	}

	void OnScreenTitleShown()
	{
		// Shown again here because OnScreenScenarioFaded hides it after a scenario screen fades
		// out.
		_screenBlack.visible = true;

		_screenTitle.getChildByName<MovieClip>("anim").play();

		_screenTitle.getChildByName<MovieClip>("btnOK").visible = true;

		_screenTitle.getChildByName<MovieClip>("btnQuit").visible = true;

		_screenTitle.getChildByName<MovieClip>("btnCredits").visible = true;

		_screenTitle.getChildByName<MovieClip>("btnSettings").visible = true;
	}

	void OnTitleButtonOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		// Leaving the title removes the title, credits and legal clips together, because ShowTitle
		// added all three; the next ShowTitle builds fresh ones.
		_screenTitle.visible = false;

		_stage.removeChild(_screenTitle);
		_stage.removeChild(_screenCredits);
		_stage.removeChild(_screenMentionsLegales);

		_game.OnScreenTitleClosed();
	}

	void OnTitleButtonCreditsClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenTitle.visible = false;

		_screenCredits.visible = true;
		// The credits animation restarts from frame 1 each time the page opens, including when
		// returning from the legal page.
		_screenCredits.getChildByName<MovieClip>("animCredits").gotoAndPlay(1);
	}

	void OnCreditsButtonBackToTitleClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
		_screenTitle.visible = true;
		
		_screenCredits.visible = false;
	}

	void OnCreditsButtonToMentionsLegalesClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
		_screenMentionsLegales.visible = true;
		
		_screenCredits.visible = false;

		_screenMentionsLegales.getChildByName<MovieClip>("animMentionsLegales").gotoAndPlay(1);
	}

	void OnMentionsLegalesButtonBackToCreditsClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
		_screenMentionsLegales.visible = false;
		
		_screenCredits.visible = true;

		_screenCredits.getChildByName<MovieClip>("animCredits").gotoAndPlay(1);
	}

	void OnTitleButtonQuitClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		Application.Quit();
	}

	void OnTitleButtonSettingsClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenTitlePopupSettings.visible = true;
	}

	void OnSettingsButtonOKClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenTitlePopupSettings.visible = false;
	}

	/// <summary>
	/// Hover maps each idle frame to its hovered twin (1 to 2, 4 to 5), so the on/off state is
	/// kept. Any other frame is left as it is.
	/// </summary>
	void OnSettingsButtonEnter(CEvent e)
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

	/// <summary>
	/// Reverse of OnSettingsButtonEnter: frame 2 goes back to 1 and frame 5 back to 4.
	/// </summary>
	void OnSettingsButtonLeave(CEvent e)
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
	/// Shared by the three toggles after each has changed its real setting. A click arrives while
	/// the pointer is over the button, so only the hovered frames 2 and 5 are expected, and the
	/// click flips between them. For example, sound on and hovered (2) becomes off and hovered (5),
	/// and leaving the button then settles on 4.
	/// </summary>
	void OnSettingsButtonClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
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

	void OnSettingsButtonSoundClick(CEvent e)
	{
		SoundManager2.MuteSound();
		
		OnSettingsButtonClick(e);
	}

	void OnSettingsButtonMusicClick(CEvent e)
	{
		SoundManager2.MuteMusic();
		
		OnSettingsButtonClick(e);
	}

	void OnSettingsButtonFullscreenClick(CEvent e)
	{
		// Toggles the real window mode. The scale ratios computed in Awake are not recalculated
		// afterwards.
		Screen.fullScreen = !Screen.fullScreen;
		
		OnSettingsButtonClick(e);
	}

	/// <summary>
	/// Needs _game.currentPlayer to be set, because its scenario list decides which buttons are
	/// unlocked. Each call builds a new screen clip, so callers first remove the screen they come
	/// from.
	/// </summary>
	public void ShowScenario()
	{
		_onScenarioScreen = true;

		// Number of entries in the player's scenario list. Button i is unlocked only when i is
		// within this count and that entry is not newlyCreated; newlyCreated entries are left
		// locked for the unlock animation.
		int nbOfPlayedScenarios = _game.currentPlayer.scenarios.Count;

		_stage = MovieClipOverlayCameraBehaviour.instance.stage;

		// screen scenario
		_screenScenario = new MovieClip("SWF/Screens.swf:ScreenScenario");
		_screenScenario.scaleX = _widthRatio;
		_screenScenario.scaleY = _heightRatio;

		Hashtable args;

		// button back
		_screenScenario.getChildByName<MovieClip>("btnBack").gotoAndStop(1);
		_screenScenario.getChildByName<MovieClip>("btnBack").mouseChildrenEnabled = false;
		_screenScenario.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.CLICK, OnScenarioButtonBackClick);
		_screenScenario.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenScenario.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		
		// button report
		MovieClip btnReport = _screenScenario.getChildByName<MovieClip>("btnReport");
		btnReport.gotoAndStop(1);
		btnReport.mouseChildrenEnabled = false;
		btnReport.addEventListener(MouseEvent.CLICK, OnClickReportBtn);
		btnReport.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnReport.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		// tooltip
		_screenScenarioTooltip = _screenScenario.getChildByName<MovieClip>("tooltip");
		// Mouse input is disabled on the tooltip so that, while it follows the pointer, it does
		// not take events meant for the scenario buttons under it.
		_screenScenarioTooltip.mouseEnabled = false;
		_screenScenarioTooltip.stop();
		_screenScenarioTooltip.visible = false;

		// authorization popup
		_screenScenarioPopup = _screenScenario.getChildByName<MovieClip>("popupConfirm");
		_screenScenarioPopup.gotoAndStop(1);
		_screenScenarioPopup.visible = false;

		// Loops over all seven button clips in the layout. Buttons beyond the number of defined
		// scenarios are hidden, but they still get the slide-in tween and, later, listeners.
		for (int i = 1; i <= MAX_NUM_SCENARIO; ++i)
		{
			MovieClip button = _screenScenario.getChildByName<MovieClip>("btnScenario" + i);

			if (i <= ScenariosManager.scenarios.scenarios.Count)
			{
				// i is 1-based, so the matching player entry and scenario definition both sit at
				// i-1. The two lists are matched by position here, not by id.
				if ((i <= nbOfPlayedScenarios) && (!_game.currentPlayer.scenarios[i-1].newlyCreated))
				{
					DataScenario scenario = _game.currentPlayer.scenarios[i-1];

					// button unlocked
					button.gotoAndStop(1);
					button.mouseChildrenEnabled = false;
					button.getChildByName<TextField>("title").text = ScenariosManager.scenarios.scenarios[i - 1].title;

					// For a scenario just won, the check mark stays hidden and the drop stays on
					// frame 1 so that OnScreenScenarioButtonsReady can animate both. Otherwise the
					// check shows its final frame when the scenario was played and not failed, and
					// the drop shows frame 2 only for a success.
					if (scenario.newlySuccess)
					{
						button.getChildByName<MovieClip>("coche").gotoAndStop(1);
						button.getChildByName<MovieClip>("coche").visible = false;
						button.getChildByName<MovieClip>("goutte").gotoAndStop(1);
					}
					else
					{
						button.getChildByName<MovieClip>("coche").visible = scenario.played && scenario.success != Constants.GAMEOVER_FAILED;
						button.getChildByName<MovieClip>("coche").gotoAndStop(button.getChildByName<MovieClip>("coche").totalFrames);
						button.getChildByName<MovieClip>("goutte").gotoAndStop(scenario.success == Constants.GAMEOVER_SUCCESS ? 2 : 1);
					}

					button.getChildByName<MovieClip>("locker").visible = false;
				}
				else
				{
					// button locked
					button.gotoAndStop(1);
					button.getChildByName<TextField>("title").text = ScenariosManager.scenarios.scenarios[i - 1].title;
					button.getChildByName<MovieClip>("coche").visible = false;
					button.getChildByName<MovieClip>("locker").getChildByName<TextField>("title").text = ScenariosManager.scenarios.scenarios[i - 1].title;
					button.getChildByName<MovieClip>("locker").gotoAndStop(1);
					button.getChildByName<MovieClip>("locker").visible = true;
					button.getChildByName<MovieClip>("goutte").gotoAndStop(1);
					button.getChildByName<MovieClip>("goutte").visible = false;
				}
			}
			else
			{
				button.gotoAndStop(1);
				button.visible = false;
			}

			button.getChildByName<MovieClip>("stars").gotoAndStop(1);
			button.getChildByName<MovieClip>("stars").visible = false;

			// Buttons 1 to 4 slide in from x = -400 and the rest from x = 900, each back to its
			// authored x, staggered by 0.3 s per index. Button 5, for example, starts at 1.5 s and
			// lands at 2.0 s.
			if (i <= 4)
			{
				float targetX = button.x;
				button.x = -400;

				args = new Hashtable();
				args.Add("delay", 0.3 * i);
				args.Add("time", 0.5);
				args.Add("x", targetX);
				args.Add("transition", "easeOutQuad");
				args.Add("onStartGameObject", this.gameObject);
				args.Add("onStartGameMethod", "OnScreenButtonsAppear");
				Tweener.addTween(button, args);
			}
			else
			{
				float targetX = button.x;
				button.x = 900;
				
				args = new Hashtable();
				args.Add("delay", 0.3 * i);
				args.Add("time", 0.5);
				args.Add("x", targetX);
				args.Add("transition", "easeOutQuad");
				args.Add("onStartGameObject", this.gameObject);
				args.Add("onStartGameMethod", "OnScreenButtonsAppear");
				Tweener.addTween(button, args);
			}
		}

		// btnReport
		float btnReportY = btnReport.y;
		btnReport.y += 200;
		args = new Hashtable();
		args.Add("delay", 0.3 * ScenariosManager.scenarios.scenarios.Count + 0.5);
		args.Add("time", 0.5);
		args.Add("y", btnReportY);
		Tweener.addTween(btnReport, args);

		// btnBack
		MovieClip btnBack = _screenScenario.getChildByName<MovieClip>("btnBack");
		float btnBackY = btnBack.y;
		btnBack.y += 150;
		args = new Hashtable();
		args.Add("delay", 0.3 * ScenariosManager.scenarios.scenarios.Count + 0.8);
		args.Add("time", 0.5);
		args.Add("y", btnBackY);
		Tweener.addTween(btnBack, args);

		// A tween with no property, used only as a timer. After 0.3 s per scenario plus 1 s (3.1 s
		// for 7 scenarios) it calls OnScreenScenarioButtonsReady, which is also when the scenario
		// buttons first get mouse listeners.
		args = new Hashtable();		
		args.Add("time", 0.3 * ScenariosManager.scenarios.scenarios.Count + 1);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnScreenScenarioButtonsReady");
		Tweener.addTween(_screenScenario, args);

		_stage.addChild(_screenScenario);
	}

	/// <summary>
	/// Runs at the start of each button's slide-in tween; the profile screen uses it too.
	/// </summary>
	void OnScreenButtonsAppear()
	{
		SoundManager2.GOPlaySound("03-Survol activité 002", false);
	}

	/// <summary>
	/// Runs once the intro has finished. It walks the player's scenario list once, clears the
	/// newlySuccess and newlyCreated flags it consumes, starts their animations, updates
	/// tutoEnabled and saves after each entry. It then makes all seven buttons clickable.
	/// </summary>
	void OnScreenScenarioButtonsReady()
	{
		// succeed animation
		Hashtable args;

		int nbOfScenarios = _game.currentPlayer.scenarios.Count;

		for (int i = 0; i < nbOfScenarios; ++i)
		{
			DataScenario scenario = _game.currentPlayer.scenarios[i];

			if (scenario.newlySuccess)
			{
				scenario.newlySuccess = false;

				SoundManager2.GOPlaySound("06-Choix activité 001", false);

				MovieClip button = _screenScenario.getChildByName<MovieClip>("btnScenario" + (i+1));
				MovieClip coche = button.getChildByName<MovieClip>("coche");
				_buttonSucceeded = button;

				args = new Hashtable();
				// Plays the check mark by tweening its frame to the last one at 24 frames per
				// second, so 36 frames take 1.5 s. Only a real success goes on to the drop and the
				// stars in OnButtonSucceeded.
				args.Add("time", (coche.totalFrames / 24f));
				args.Add("gotoAndStop", coche.totalFrames);

				if (scenario.success == Constants.GAMEOVER_SUCCESS)
				{
					args.Add("onCompleteGameObject", this.gameObject);
					args.Add("onCompleteGameMethod", "OnButtonSucceeded");
				}

				Tweener.addTween(coche, args);
				coche.visible = true;
			}

			if (scenario.newlyCreated)
			{
				scenario.newlyCreated = false;

				// unlock animation
				MovieClip button = _screenScenario.getChildByName<MovieClip>("btnScenario" + (i + 1));
				MovieClip locker = button.getChildByName<MovieClip>("locker");
				
				args = new Hashtable();
				// The unlock waits 1 s unless this is the first entry, plus another 1 s when this
				// entry is already a success, so that it follows the check-mark animation. For
				// example, entry 3 with no success starts after 1 s.
				args.Add("delay", (i > 0 ? 1.0 : 0.0) + (scenario.success == Constants.GAMEOVER_SUCCESS ? 1.0 : 0.0));
				args.Add("time", locker.totalFrames / 24f);
				args.Add("gotoAndStop", locker.totalFrames);
				args.Add("onStartGameObject", this.gameObject);
				args.Add("onStartGameMethod", "OnButtonStartUnlock");
				args.Add("onCompleteGameObject", this.gameObject);
				args.Add("onCompleteGameMethod", "OnButtonUnlocked");
				Tweener.addTween(locker, args);

				// Read by OnButtonUnlocked. If several entries unlock in one pass, this field
				// holds the last one.
				_buttonUnlocked = button;
			}

			// Assigned on every pass, so the value left is the one from the last entry: it is true
			// only when the list holds a single entry that has not been played.
			_game.tutoEnabled = (i == 0) && (!scenario.played);

			// Saving inside the loop persists the cleared flags, so the animations do not replay
			// the next time the screen opens.
			GameData.Save();
		}

		for (int i = 1; i <= MAX_NUM_SCENARIO; ++i)
		{
			MovieClip button = _screenScenario.getChildByName<MovieClip>("btnScenario" + i);
			button.mouseChildrenEnabled = false;
			button.addEventListener(MouseEvent.CLICK, OnScenarioButtonClick);
			button.addEventListener(MouseEvent.MOUSE_ENTER, OnScenarioButtonEnter);
			button.addEventListener(MouseEvent.MOUSE_LEAVE, OnScenarioButtonLeave);
			button.addEventListener(MouseEvent.MOUSE_MOVE, OnScenarioButtonMove);
		}
	}

	/// <summary>
	/// Goes back to profile selection; ShowProfile builds a new profile screen.
	/// </summary>
	void OnScenarioButtonBackClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenScenario.visible = false;

		_stage.removeChild(_screenScenario);

		ShowProfile();
	}

	/// <summary>
	/// Runs when the check-mark tween ends. It sets the drop to its success frame and plays the
	/// stars once over totalFrames/24 s; OnButtonSucceededFull then hides them.
	/// </summary>
	void OnButtonSucceeded()
	{
		SoundManager2.GOPlaySound("15-Feedback positif", false);

		_buttonSucceeded.getChildByName<MovieClip>("goutte").gotoAndStop(2);

		MovieClip mc = _buttonSucceeded.getChildByName<MovieClip>("stars");
		mc.gotoAndStop(1);
		mc.visible = true;

		Hashtable args = new Hashtable();
		args.Add("time", mc.totalFrames / 24f);
		args.Add("gotoAndStop", mc.totalFrames); 
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnButtonSucceededFull");
		Tweener.addTween(mc, args);
	}

	void OnButtonSucceededFull()
	{
		_buttonSucceeded.getChildByName<MovieClip>("stars").visible = false;
	}

	void OnButtonStartUnlock()
	{
		SoundManager2.GOPlaySound("21-ouverture popup importante", false);
	}

	/// <summary>
	/// Runs when the locker reaches its last frame. The drop appears, then the locker fades to
	/// alpha 0 over 0.2 s and is hidden, and hiding it is what lets clicks through.
	/// </summary>
	void OnButtonUnlocked()
	{
		_buttonUnlocked.getChildByName<MovieClip>("goutte").visible = true;

		Hashtable args = new Hashtable();
		args.Add("time", 0.2);
		args.Add("alpha", 0);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnButtonUnlockedFaded");
		Tweener.addTween(_buttonUnlocked.getChildByName<MovieClip>("locker"), args);
	}

	void OnButtonUnlockedFaded()
	{
		_buttonUnlocked.getChildByName<MovieClip>("locker").visible = false;
	}

	/// <summary>
	/// The tooltip follows the pointer 5 px right and 10 px above it, in the layout units of the
	/// scaled scenario screen that holds it.
	/// </summary>
	void OnScenarioButtonMove(CEvent e)
	{
		if (_screenScenarioTooltip.visible)
		{
			MouseEvent me = e as MouseEvent;
			// Stage coordinates are divided by the scale to get layout units. If the right edge
			// would pass 800, the tooltip moves to the left of the pointer. With ratio 2, stageX
			// 1400 gives x 705, and a tooltip 300 wide would reach 1005, so x becomes 700 - 300 -
			// 5 = 395.
			_screenScenarioTooltip.x = me.stageX / _widthRatio + 5;
			_screenScenarioTooltip.y = me.stageY / _heightRatio - 10;

			if (_screenScenarioTooltip.x + _screenScenarioTooltip.width > 800)
			{
				_screenScenarioTooltip.x = me.stageX / _widthRatio - 300 - 5;
			}
		}
	}

	void OnScenarioButtonEnter(CEvent e)
	{
		MovieClip mc = e.currentTarget as MovieClip;
		
		// Locked buttons get no hover frame and no tooltip.
		if (mc.getChildByName<MovieClip>("locker").visible)
		{
			return;
		}

		// The title, check and drop states are read before the hover frame change and written back
		// after it, and the locker and stars are hidden again. This way the hovered frame still
		// shows the scenario's progress.
		string title = mc.getChildByName<TextField>("title").text;
		bool visibleCoche = mc.getChildByName<MovieClip>("coche").visible;
		int	goutteFrame = mc.getChildByName<MovieClip>("goutte").currentFrame;
		
		OnButtonEnter(e);
		
		mc.getChildByName<TextField>("title").text = title;
		mc.getChildByName<MovieClip>("coche").visible = visibleCoche;
		mc.getChildByName<MovieClip>("goutte").gotoAndStop(goutteFrame);
		
		mc.getChildByName<MovieClip>("locker").visible = false;
		mc.getChildByName<MovieClip>("stars").visible = false;
		
		string name = mc.name;
		// The scenario index comes from the last character of the clip name, so btnScenario4 gives
		// index 3. This works for the single-digit names 1 to 7.
		int index = (int.Parse(name.Substring(name.Length-1))) - 1;
		
		string txtContent = ScenariosManager.scenarios.scenarios[index].info.data;
		string txtTooltip = "Cliquer pour le scénario :\n\"" + txtContent + "\"";

		// The tooltip timeline has one frame per line count. The text is set on frame 3 to measure
		// numLines, then the clip moves to that frame (2 lines uses frame 2), and the text is set
		// again on the new frame.
		_screenScenarioTooltip.gotoAndStop(3);
		_screenScenarioTooltip.getChildByName<TextField>("txt").text = txtTooltip;

		int numLines = (int)_screenScenarioTooltip.getChildByName<TextField>("txt").numLines;
		_screenScenarioTooltip.gotoAndStop(numLines);
		_screenScenarioTooltip.getChildByName<TextField>("txt").text = txtTooltip;

		_screenScenarioTooltip.visible = true;
	}

	void OnScenarioButtonLeave(CEvent e)
	{
		MovieClip mc = e.currentTarget as MovieClip;

		if (mc.getChildByName<MovieClip>("locker").visible)
		{
			return;
		}

		string title = mc.getChildByName<TextField>("title").text;
		bool visibleCoche = mc.getChildByName<MovieClip>("coche").visible;
		int	goutteFrame = mc.getChildByName<MovieClip>("goutte").currentFrame;
		
		OnButtonLeave(e);
		
		mc.getChildByName<TextField>("title").text = title;
		mc.getChildByName<MovieClip>("coche").visible = visibleCoche;
		mc.getChildByName<MovieClip>("goutte").gotoAndStop(goutteFrame);
		
		mc.getChildByName<MovieClip>("locker").visible = false;
		mc.getChildByName<MovieClip>("stars").visible = false;

		_screenScenarioTooltip.visible = false;
	}

	void OnScenarioButtonClick(CEvent e)
	{
		// Locked buttons only play the refusal sound. Otherwise all buttons fade out from the last
		// to the first, 0.2 s apart, and the confirmation popup fades in once they are gone.
		bool authorized = ((e.currentTarget as MovieClip).getChildByName<MovieClip>("locker").visible == false);

		if (authorized)
		{
			SoundManager2.GOPlaySound("24-scénario choisi", false);
		}
		else
		{
			SoundManager2.GOPlaySound("25-Scénario bloqué", false);
			return;
		}

		Hashtable args;

		int nbOfButton = ScenariosManager.scenarios.scenarios.Count;
		for (int i = nbOfButton; i > 0; --i)
		{
			MovieClip button = _screenScenario.getChildByName<MovieClip>("btnScenario" + i);
			args = new Hashtable();
			args.Add("delay", 0.2 * (nbOfButton - i));
			args.Add("time", 0.1);
			args.Add("alpha", 0);
			// Any running tween on the button, such as an unfinished slide-in, is removed so that
			// the fade-out takes over.
			Tweener.removeTweens(button);
			Tweener.addTween(button, args);
		}

		HideBackAndReportButtons();

		string name = (e.currentTarget as MovieClip).name;
		// Same name-suffix parsing as the tooltip, but kept 1-based.
		_scenarioIndex = (int.Parse(name.Substring(name.Length-1)));

		string txt = ScenariosManager.scenarios.scenarios[_scenarioIndex - 1].briefing.data;
		DataScenario scenar = _game.currentPlayer.scenarios[_scenarioIndex - 1];

		_screenScenarioPopup.getChildByName<TextField>("description").text = txt;
		// As with the tooltip, the popup frame is chosen from the description's line count.
		int numLines = (int)System.Math.Round(_screenScenarioPopup.getChildByName<TextField>("description").numLines);

		_screenScenarioPopup.gotoAndStop(numLines);

		_screenScenarioPopup.getChildByName<MovieClip>("btnTuto").gotoAndStop(1);
		// The tutorial toggle is offered only for the first scenario, and only once it has been
		// played. An unplayed first scenario already gets tutoEnabled from
		// OnScreenScenarioButtonsReady.
		_screenScenarioPopup.getChildByName<MovieClip>("btnTuto").visible = ((_scenarioIndex == 1) && (scenar.played == true));
		_screenScenarioPopup.getChildByName<MovieClip>("btnTuto").addEventListener(MouseEvent.CLICK, OnScenarioButtonTutoClick);

		_screenScenarioPopup.getChildByName<MovieClip>("btnStart").gotoAndStop(1);
		_screenScenarioPopup.getChildByName<MovieClip>("btnStart").mouseChildrenEnabled = false;
		_screenScenarioPopup.getChildByName<MovieClip>("btnStart").addEventListener(MouseEvent.CLICK, OnScenarioButtonStartClick);
		_screenScenarioPopup.getChildByName<MovieClip>("btnStart").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenScenarioPopup.getChildByName<MovieClip>("btnStart").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_screenScenarioPopup.getChildByName<MovieClip>("btnCancel").gotoAndStop(1);
		_screenScenarioPopup.getChildByName<MovieClip>("btnCancel").mouseChildrenEnabled = false;
		_screenScenarioPopup.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.CLICK, OnScenarioButtonCancelClick);
		_screenScenarioPopup.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenScenarioPopup.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_screenScenarioPopup.visible = true;
		_screenScenarioPopup.alpha = 0;

		args = new Hashtable();
		// With 7 buttons the popup starts fading in at 1.4 s, after the first button's fade (delay
		// 1.2 s, lasting 0.1 s) has ended.
		args.Add("delay", 0.2 * nbOfButton);
		args.Add("time", 0.7);
		args.Add("alpha", 1);
		Tweener.addTween(_screenScenarioPopup, args);

		_onScenarioScreen = false;
	}

	void OnScenarioButtonTutoClick(CEvent e)
	{
		SoundManager2.GOPlaySound("23-Bouton appuyé", false);

		MovieClip tuto = _screenScenarioPopup.getChildByName<MovieClip>("btnTuto");
		
		// Frame 1 means tutorial off and frame 2 means on; the flag on Game follows the frame.
		if (tuto.currentFrame == 1)
		{
			tuto.gotoAndStop(2);
			_game.tutoEnabled = true;
		}
		else
		{
			tuto.gotoAndStop(1);
			_game.tutoEnabled = false;
		}
	}

	void OnScenarioButtonStartClick(CEvent e)
	{
		// Hides the popup, fades the music out and fades the whole scenario screen to alpha 0 over
		// 1 s with the black backdrop behind it. Game is told only when the fade ends.
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenScenario.getChildByName<MovieClip>("btnBack").visible = false;

		_screenScenarioPopup.visible = false;

		SoundManager2.FadeOutMusic();

		_screenBlack.visible = true;

		FadeScreenOut(_screenScenario, OnScreenScenarioFaded, 1);

		// Only the first scenario keeps the tutorial flag and the cheat guard; starting any other
		// scenario clears both.
		if (_scenarioIndex != 1)
		{
			_game.tutoEnabled = false;
			_cheatCodeUsed = false;
		}

		// send new stat score +1
		StartCoroutine(DatabaseManager.instance.AddScenarioPlayedStat(ScenariosManager.scenarios.scenarios[_scenarioIndex-1].id));
	}

	/// <summary>
	/// Removes the faded scenario screen and passes the 1-based scenario number to Game.
	/// </summary>
	void OnScreenScenarioFaded()
	{
		_screenBlack.visible = false;

		_screenScenario.visible = false;

		_stage.removeChild(_screenScenario);

		_game.OnScreenScenarioClosed(_scenarioIndex);
	}

	/// <summary>
	/// Brings every scenario button back to alpha 1, first to last, 0.2 s apart, and restores the
	/// back and report buttons.
	/// </summary>
	void OnScenarioButtonCancelClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenScenarioPopup.visible = false;

		int numScenario = ScenariosManager.scenarios.scenarios.Count;

		for (int i = 1; i <= numScenario; ++i)
		{
			MovieClip button = _screenScenario.getChildByName<MovieClip>("btnScenario" + i);
			
			Hashtable args = new Hashtable();
			args.Add("delay", 0.2 * i);
			args.Add("time", 0.1);
			args.Add("alpha", 1);
			args.Add("onStartGameObject", this.gameObject);
			args.Add("onStartGameMethod", "OnButtonScenarioReappear");
			Tweener.addTween(button, args);
		}

		ShowBackAndReportButtons();
	}

	void OnButtonScenarioReappear()
	{
		SoundManager2.GOPlaySound("03-Survol activité 002", false);
	}

	/// <summary>
	/// Snaps both buttons to their stored resting y before fading them in, so a rise cut short by
	/// HideBackAndReportButtons does not leave them offset. The 0.2 s-per-scenario delay matches
	/// the reappearance of the scenario buttons.
	/// </summary>
	void ShowBackAndReportButtons()
	{
		int nbOfButton = ScenariosManager.scenarios.scenarios.Count;
		
		// btnBack
		MovieClip btnBack = _screenScenario.getChildByName<MovieClip>("btnBack");
		btnBack.y = _scenarioBackBtnY;
		Hashtable args = new Hashtable();
		args.Add("delay", 0.2 * nbOfButton);
		args.Add("time", 0.5);
		args.Add("alpha", 1);
		Tweener.removeTweens(btnBack);
		Tweener.addTween(btnBack, args);

		// btnReport
		MovieClip btnReport = _screenScenario.getChildByName<MovieClip>("btnReport");
		btnReport.y = _scenarioReportBtnY;
		args = new Hashtable();
		args.Add("delay", 0.2 * nbOfButton);
		args.Add("time", 0.5);
		args.Add("alpha", 1);
		Tweener.removeTweens(btnReport);
		Tweener.addTween(btnReport, args);
	}

	void HideBackAndReportButtons()
	{
		MovieClip btnBack = _screenScenario.getChildByName<MovieClip>("btnBack");
		Hashtable args = new Hashtable();
		args.Add("time", 0.5);
		args.Add("alpha", 0);
		Tweener.removeTweens(btnBack);
		Tweener.addTween(btnBack, args);

		MovieClip btnReport = _screenScenario.getChildByName<MovieClip>("btnReport");
		args = new Hashtable();
		args.Add("time", 0.5);
		args.Add("alpha", 0);
		Tweener.removeTweens(btnReport);
		Tweener.addTween(btnReport, args);
	}

	void OnClickReportBtn(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
		_screenScenario.visible = false;

		_stage.removeChild(_screenScenario);

		ShowReport();
	}

	/// <summary>
	/// Builds the report screen and hands the clip and Game to ReportScreen to fill in. The back
	/// button rises 150 units after 0.3 s.
	/// </summary>
	public void ShowReport()
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_stage = MovieClipOverlayCameraBehaviour.instance.stage;

		// screen report
		_screenReport = new MovieClip("SWF/Screens.swf:ScreenReport");
		_screenReport.scaleX = _widthRatio;
		_screenReport.scaleY = _heightRatio;

		Hashtable args;
		
		// button back
		MovieClip btnBack = _screenReport.getChildByName<MovieClip>("btnBack");
		btnBack.gotoAndStop(1);
		btnBack.mouseChildrenEnabled = false;
		btnBack.addEventListener(MouseEvent.CLICK, OnReportButtonBackClick);
		btnBack.addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		btnBack.addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		
		_stage.addChild(_screenReport);

		_reportScreen = new ReportScreen(_screenReport, _game);

		// btnBack
		float btnBackY = btnBack.y;
		btnBack.y += 150;
		args = new Hashtable();
		args.Add("delay", 0.3);
		args.Add("time", 0.5);
		args.Add("y", btnBackY);
		args.Add("transition", "easeOutQuad");
		Tweener.addTween(btnBack, args);
	}

	/// <summary>
	/// Returns to the scenario picker by building it again, which replays its intro.
	/// </summary>
	void OnReportButtonBackClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenReport.visible = false;

		_stage.removeChild(_screenReport);

		ShowScenario();
	}

	/// <summary>
	/// Compacts the saved slots through GameData.TrimEmptySlots and then draws eight slot buttons.
	/// The seven player slots show frame 1 when empty or frame 3 with the name when filled, and the
	/// eighth is a fixed tutor slot.
	/// </summary>
	public void ShowProfile()
	{
		_onScenarioScreen = false;

		_stage = MovieClipOverlayCameraBehaviour.instance.stage;

		// screen profile
		_screenProfile = new MovieClip("SWF/Screens.swf:ScreenProfile");
		_screenProfile.scaleX = _widthRatio;
		_screenProfile.scaleY = _heightRatio;

		GameData.TrimEmptySlots();

		Hashtable args;

		for (int i = 0; i < 8; ++i)
		{
			MovieClip button = _screenProfile.getChildByName<MovieClip>("btnProfile" + (i+1));

			if (i < 7)
			{
				DataPlayer player = GameData.SelectPlayerSlot(i);
				if (player == null)
				{
					button.gotoAndStop(1);
				}
				else
				{
					button.gotoAndStop(3);
					button.getChildByName<TextField>("nom").text = player.name;
					// The name field and hover overlay are made transparent to the mouse so that
					// events land on the slot button itself.
					button.getChildByName<TextField>("nom").mouseEnabled = false;
					button.getChildByName<TextField>("nom").mouseChildrenEnabled = false;
					button.getChildByName<MovieClip>("btn_hover").mouseChildrenEnabled = false;
					button.getChildByName<MovieClip>("btn_hover").mouseEnabled = false;
					button.getChildByName<MovieClip>("btn_hover").visible = false;

					MovieClip btnDelete = button.getChildByName<MovieClip>("btnDelete");
					btnDelete.gotoAndStop(1);
				}
			}
			else
			{
				// Slot 8 is always drawn as filled, with the tutor name; no GameData slot is read
				// for it here.
				button.gotoAndStop(3);
				button.getChildByName<TextField>("nom").text = Constants.TUTOR_NAME;
				button.getChildByName<TextField>("nom").mouseEnabled = false;
				button.getChildByName<TextField>("nom").mouseChildrenEnabled = false;
				button.getChildByName<MovieClip>("btn_hover").mouseChildrenEnabled = false;
				button.getChildByName<MovieClip>("btn_hover").mouseEnabled = false;
				button.getChildByName<MovieClip>("btn_hover").visible = false;
			}

			// Same slide-in as the scenario screen: slots 1 to 4 come from the left and 5 to 8
			// from the right, 0.3 s apart, with the eighth starting at 2.1 s.
			if (i < 4)
			{
				float targetX = button.x;
				button.x = -400;
				
				args = new Hashtable();
				args.Add("delay", 0.3 * i);
				args.Add("time", 0.5);
				args.Add("x", targetX);
				args.Add("transition", "easeOutQuad");
				args.Add("onStartGameObject", this.gameObject);
				args.Add("onStartGameMethod", "OnScreenButtonsAppear");
				Tweener.addTween(button, args);
			}
			else
			{
				float targetX = button.x;
				button.x = 900;
				
				args = new Hashtable();
				args.Add("delay", 0.3 * i);
				args.Add("time", 0.5);
				args.Add("x", targetX);
				args.Add("transition", "easeOutQuad");
				args.Add("onStartGameObject", this.gameObject);
				args.Add("onStartGameMethod", "OnScreenButtonsAppear");
				Tweener.addTween(button, args);
			}
		}

		_screenProfile.getChildByName<MovieClip>("btnCreate").gotoAndStop(1);
		_screenProfile.getChildByName<MovieClip>("btnCreate").mouseChildrenEnabled = false;
		_screenProfile.getChildByName<MovieClip>("btnCreate").addEventListener(MouseEvent.CLICK, OnProfileButtonCreateClick);
		_screenProfile.getChildByName<MovieClip>("btnCreate").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfile.getChildByName<MovieClip>("btnCreate").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_screenProfile.getChildByName<MovieClip>("btnBack").gotoAndStop(1);
		_screenProfile.getChildByName<MovieClip>("btnBack").mouseChildrenEnabled = false;
		_screenProfile.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.CLICK, OnProfileButtonBackClick);
		_screenProfile.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfile.getChildByName<MovieClip>("btnBack").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);

		_screenProfilePopupCreate = _screenProfile.getChildByName<MovieClip>("popupCreate");
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnProfileCreateButtonOKClick);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnCancel").gotoAndStop(1);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnCancel").mouseChildrenEnabled = false;
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.CLICK, OnProfileCreateButtonCancelClick);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupCreate.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupCreate.visible = false;

		_screenProfilePopupDelete = _screenProfile.getChildByName<MovieClip>("popupDelete");
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnYes").gotoAndStop(1);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnYes").mouseChildrenEnabled = false;
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.CLICK, OnProfileDeleteButtonYesClick);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnYes").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnNo").gotoAndStop(1);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnNo").mouseChildrenEnabled = false;
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.CLICK, OnProfileDeleteButtonNoClick);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupDelete.getChildByName<MovieClip>("btnNo").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupDelete.visible = false;

		_screenProfilePopupPassword = _screenProfile.getChildByName<MovieClip>("popupPassword");
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnProfilePasswordButtonOKClick);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnCancel").gotoAndStop(1);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnCancel").mouseChildrenEnabled = false;
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.CLICK, OnProfilePasswordButtonCancelClick);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupPassword.getChildByName<MovieClip>("btnCancel").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupPassword.visible = false;
		// The real input field is made fully transparent. OnUpdatePassword mirrors its length as
		// bullets into input2, which is what the player sees.
		_colorInput = _screenProfilePopupPassword.getChildByName<TextField>("input").textFormat.color;
		_screenProfilePopupPassword.getChildByName<TextField>("input").addEventListener(CEvent.CHANGED, OnUpdatePassword);
		_screenProfilePopupPassword.getChildByName<TextField>("input").alpha = 0;

		_screenProfilePopupMessage = _screenProfile.getChildByName<MovieClip>("popupMessage");
		_screenProfilePopupMessage.getChildByName<MovieClip>("btnOK").gotoAndStop(1);
		_screenProfilePopupMessage.getChildByName<MovieClip>("btnOK").mouseChildrenEnabled = false;
		_screenProfilePopupMessage.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.CLICK, OnProfileMessageButtonOKClick);
		_screenProfilePopupMessage.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_ENTER, OnButtonEnter);
		_screenProfilePopupMessage.getChildByName<MovieClip>("btnOK").addEventListener(MouseEvent.MOUSE_LEAVE, OnButtonLeave);
		_screenProfilePopupMessage.visible = false;

		_stage.addChild(_screenProfile);

		// btnCreate
		MovieClip btnCreate = _screenProfile.getChildByName<MovieClip>("btnCreate");
		float btnCreateY = btnCreate.y;
		btnCreate.y += 150;
		args = new Hashtable();
		// Create and back rise after all eight slots, at 2.4 s and 2.7 s. A property-less 3 s
		// tween then enables slot clicks through OnScreenProfileButtonsReady.
		args.Add("delay", 0.3 * 8);
		args.Add("time", 0.5);
		args.Add("y", btnCreateY);
		args.Add("transition", "easeOutQuad");
		Tweener.addTween(btnCreate, args);

		// btnBack
		MovieClip btnBack = _screenProfile.getChildByName<MovieClip>("btnBack");
		float btnBackY = btnBack.y;
		btnBack.y += 150;
		args = new Hashtable();
		args.Add("delay", 0.3 * 9);
		args.Add("time", 0.5);
		args.Add("y", btnBackY);
		args.Add("transition", "easeOutQuad");
		Tweener.addTween(btnBack, args);

		args = new Hashtable();		
		args.Add("time", 3.0);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnScreenProfileButtonsReady");
		Tweener.addTween(_screenProfile, args);
	}

	/// <summary>
	/// Rebuilt on every change: input2 gets one bullet per character of input, so a 4-character
	/// entry shows four bullets.
	/// </summary>
	void OnUpdatePassword(CEvent e)
	{
		_screenProfilePopupPassword.getChildByName<TextField>("input2").text = string.Empty;

		int nbOfChar = _screenProfilePopupPassword.getChildByName<TextField>("input").text.Length;

		for (int i = 0; i < nbOfChar; ++i)
		{
			_screenProfilePopupPassword.getChildByName<TextField>("input2").text += "•";
		}
	}

	void Update()
	{
		// The popup is null until the first ShowProfile, hence the null check. While the popup is
		// open, focus is forced back to the hidden input every frame so typing always reaches the
		// field behind the bullets.
		if ((_screenProfilePopupPassword != null) && _screenProfilePopupPassword.visible && (_stage.focus != _screenProfilePopupPassword.getChildByName<TextField>("input")))
		{
			_stage.focus = _screenProfilePopupPassword.getChildByName<TextField>("input");
		}

		// When Ctrl, Shift and U are held in the same frame, every defined scenario is marked
		// played and successful for the current player, with entries added for any the player
		// lacks, and the scenario screen is rebuilt. This needs _game.currentPlayer and
		// _game.currentScenario to be set, and _cheatCodeUsed stops it from repeating while the
		// keys stay held.
		if (!_cheatCodeUsed)
		{
			if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
			{
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					if (Input.GetKey(KeyCode.U))
					{
						_cheatCodeUsed = true;

						_game.tutoEnabled = false;
						
						_game.currentScenario.played = true;
						
						for (int i = 0; i < ScenariosManager.scenarios.scenarios.Count; ++i)
						{
							bool found = false;
							int indexFound = -1;

							// Scenarios are matched by id here, unlike ShowScenario, which matches
							// by list position. New entries are appended in the order of the
							// definition list.
							for (int j = 0; j < _game.currentPlayer.scenarios.Count; ++j)
							{
								if (ScenariosManager.scenarios.scenarios[i].id == _game.currentPlayer.scenarios[j].id)
								{
									found = true;
									indexFound = j;
									break;
								}
							}

							if (found)
							{
								_game.currentPlayer.scenarios[indexFound].played = true;
								_game.currentPlayer.scenarios[indexFound].success = Constants.GAMEOVER_SUCCESS;
								_game.currentPlayer.scenarios[indexFound].newlyCreated = false;
								_game.currentPlayer.scenarios[indexFound].newlySuccess = false;
							}
							else
							{
								_game.currentPlayer.scenarios.Add(new DataScenario(ScenariosManager.scenarios.scenarios[i].id));
								_game.currentPlayer.scenarios[_game.currentPlayer.scenarios.Count - 1].played = true;
								_game.currentPlayer.scenarios[_game.currentPlayer.scenarios.Count - 1].success = Constants.GAMEOVER_SUCCESS;
								_game.currentPlayer.scenarios[_game.currentPlayer.scenarios.Count - 1].newlyCreated = false;
								_game.currentPlayer.scenarios[_game.currentPlayer.scenarios.Count - 1].newlySuccess = false;
							}
						}
						
						// The current scenario screen, if one was ever built, is removed before
						// ShowScenario builds a new one showing the updated progress.
						if (_screenScenario != null)
						{
							_screenScenario.visible = false;
							_stage.removeChild(_screenScenario);
						}

						ShowScenario();
					}
				}
			}
		}
	}

	/// <summary>
	/// Called by the 3 s timer tween, so slot buttons react to the mouse only from here on. Slots
	/// without a btnDelete child skip that step.
	/// </summary>
	void OnScreenProfileButtonsReady()
	{
		for (int i = 0; i < 8; ++i)
		{
			MovieClip button = _screenProfile.getChildByName<MovieClip>("btnProfile" + (i+1));
			button.addEventListener(MouseEvent.CLICK, OnProfileButtonClick);
			button.addEventListener(MouseEvent.MOUSE_ENTER, OnProfileButtonEnter);
			button.addEventListener(MouseEvent.MOUSE_LEAVE, OnProfileButtonLeave);

			MovieClip btnDelete = button.getChildByName<MovieClip>("btnDelete");
			if (btnDelete != null)
			{
				btnDelete.mouseChildrenEnabled = false;
			}
		}
	}

	/// <summary>
	/// Fades all eight slots back to alpha 1, 0.2 s apart, after resetting any delete button to its
	/// idle frame.
	/// </summary>
	void ShowProfileButtons()
	{
		for (int i = 1; i <= 8; ++i)
		{
			MovieClip button = _screenProfile.getChildByName<MovieClip>("btnProfile" + i);
			
			MovieClip btnDelete = button.getChildByName<MovieClip>("btnDelete");
			if (btnDelete != null)
			{
				btnDelete.mouseChildrenEnabled = false;
				btnDelete.gotoAndStop(1);
			}
			
			Hashtable args = new Hashtable();
			args.Add("delay", 0.2 * i);
			args.Add("time", 0.1);
			args.Add("alpha", 1);
			args.Add("onStartGameObject", this.gameObject);
			args.Add("onStartGameMethod", "OnButtonScenarioReappear");
			Tweener.addTween(button, args);
		}
	}

	/// <summary>
	/// Fades the slots out from 8 down to 1, 0.1 s apart, first cancelling any running tween on
	/// each; slot 1 finishes at 0.8 s.
	/// </summary>
	void HideProfileButtons()
	{
		for (int i = 8; i > 0; --i)
		{
			MovieClip button = _screenProfile.getChildByName<MovieClip>("btnProfile" + i);
			
			Hashtable args = new Hashtable();
			args.Add("delay", 0.1 * (8-i));
			args.Add("time", 0.1);
			args.Add("alpha", 0);
			Tweener.removeTweens(button);
			Tweener.addTween(button, args);
		}
	}

	/// <summary>
	/// One args table serves both buttons. They fade back in after 1.6 s, when the last slot starts
	/// its fade-in in ShowProfileButtons.
	/// </summary>
	void ShowCreateAndBackButtons()
	{
		MovieClip btnCreate = _screenProfile.getChildByName<MovieClip>("btnCreate");
		MovieClip btnBack = _screenProfile.getChildByName<MovieClip>("btnBack");
		Hashtable args = new Hashtable();
		args.Add("delay", 1.6);
		args.Add("time", 0.5);
		args.Add("alpha", 1);
		Tweener.removeTweens(btnCreate);
		Tweener.addTween(btnCreate, args);
		
		Tweener.removeTweens(btnBack);
		Tweener.addTween(btnBack, args);
	}

	void HideCreateAndBackButtons()
	{
		MovieClip btnCreate = _screenProfile.getChildByName<MovieClip>("btnCreate");
		MovieClip btnBack = _screenProfile.getChildByName<MovieClip>("btnBack");
		Hashtable args = new Hashtable();
		args.Add("time", 0.5);
		args.Add("alpha", 0);
		Tweener.removeTweens(btnCreate);
		Tweener.addTween(btnCreate, args);
		
		Tweener.removeTweens(btnBack);
		Tweener.addTween(btnBack, args);
	}

	/// <summary>
	/// Hides the menu, then opens the name popup when fewer than seven player slots are filled, or
	/// the message popup otherwise. Either popup fades in over 0.7 s after a 0.8 s delay, by which
	/// time the slots have faded out.
	/// </summary>
	void OnProfileButtonCreateClick(CEvent e)
	{
		HideProfileButtons();
		HideCreateAndBackButtons();

		_cheatCodeUsed = false;

		SoundManager2.GOPlaySound("33-fermeture popup", false);

		Hashtable args;

		if (GameData.GetNbFilledSlots() < 7)
		{
			_screenProfilePopupCreate.visible = true;
			_screenProfilePopupCreate.getChildByName<TextField>("input").text = string.Empty;
			_screenProfilePopupCreate.alpha = 0;
			_stage.focus = _screenProfilePopupCreate.getChildByName<TextField>("input");

			args = new Hashtable();
			args.Add("delay", 0.8);
			args.Add("time", 0.7);
			args.Add("alpha", 1);
			Tweener.addTween(_screenProfilePopupCreate, args);
		}
		else
		{
			_screenProfilePopupMessage.visible = true;
			_screenProfilePopupMessage.alpha = 0;
			
			args = new Hashtable();
			args.Add("delay", 0.8);
			args.Add("time", 0.7);
			args.Add("alpha", 1);
			Tweener.addTween(_screenProfilePopupMessage, args);
		}
	}

	void OnProfileButtonBackClick(CEvent e)
	{
		SoundManager2.GOPlaySound("33-fermeture popup", false);

		_screenProfile.visible = false;
		_stage.removeChild(_screenProfile);

		ShowTitle();
	}

	void OnProfileButtonClick(CEvent e)
	{
		MovieClip button = e.currentTarget as MovieClip;
		// Empty slots (frame 1) ignore clicks. The slot number comes from the last character of
		// the name, so btnProfile3 gives 3 and GameData slot 2.
		if (button.currentFrame == 1)
		{
			return;
		}

		SoundManager2.GOPlaySound("24-scénario choisi", false);

		Hashtable args;

		MovieClip btnDelete = null;
		// The delete confirmation opens when the event target is a MovieClip and the slot has a
		// btnDelete child. Otherwise a player slot selects that player and opens the scenario
		// picker, and slot 8 asks for the tutor password.
		if (e.target is MovieClip)
		{
			btnDelete = button.getChildByName<MovieClip>("btnDelete");
		}

		string name = button.name;
		_profileIndex = (int.Parse(name.Substring(name.Length-1)));

		if (btnDelete != null)
		{
			HideProfileButtons();
			HideCreateAndBackButtons();

			// The player to delete becomes _game.currentPlayer so its name can be shown; the
			// deletion itself waits for Yes.
			_game.currentPlayer = GameData.SelectPlayerSlot(_profileIndex-1);
			_screenProfilePopupDelete.getChildByName<TextField>("description").text = "Confirmez-vous la suppression de votre profil, " + _game.currentPlayer.name + " ?";
			_screenProfilePopupDelete.visible = true;
			_screenProfilePopupDelete.alpha = 0;
			
			args = new Hashtable();
			args.Add("delay", 0.8);
			args.Add("time", 0.7);
			args.Add("alpha", 1);
			Tweener.addTween(_screenProfilePopupDelete, args);
		}
		else
		{
			if (_profileIndex < 8)
			{
				_game.currentPlayer = GameData.SelectPlayerSlot(_profileIndex-1);

				_stage.removeChild(_screenProfile);

				ShowScenario();
			}
			else // tutor slot
			{
				HideProfileButtons();
				HideCreateAndBackButtons();
				
				_game.currentPlayer = GameData.GetPlayerTutor();
				_screenProfilePopupPassword.visible = true;
				_screenProfilePopupPassword.getChildByName<TextField>("input").text = string.Empty;
				_screenProfilePopupPassword.alpha = 0;
				_stage.focus = _screenProfilePopupPassword.getChildByName<TextField>("input");;
				
				args = new Hashtable();
				args.Add("delay", 0.8);
				args.Add("time", 0.7);
				args.Add("alpha", 1);
				Tweener.addTween(_screenProfilePopupPassword, args);
			}
		}
	}

	/// <summary>
	/// Number of btnScenarioN clips in the scenario screen layout; ShowScenario and
	/// OnScreenScenarioButtonsReady loop over all of them.
	/// </summary>
	const int MAX_NUM_SCENARIO = 7;

	void OnProfileCreateButtonOKClick(CEvent e)
	{
		string text = _screenProfilePopupCreate.getChildByName<TextField>("input").text;

		// An empty name is ignored and the popup stays open. Otherwise the new player goes into
		// the first slot button still on frame 1, is saved and selected, and the flow goes
		// straight to the scenario picker.
		if (text.Length > 0)
		{
			MovieClip button = null;
			// The tutor slot is always on frame 3, so only player slots can match.
			for (int i = 0; i < 8; ++i)
			{
				MovieClip slot = _screenProfile.getChildByName<MovieClip>("btnProfile" + (i+1));
				if (slot.currentFrame == 1)
				{
					_profileIndex = (i+1);
					button = slot;
					break;
				}
			}

			if (button != null)
			{
				GameData.CreatePlayerSlot(_profileIndex - 1, text);
				GameData.Save();
				
				button.gotoAndStop(3);
				button.getChildByName<TextField>("nom").text = text;
			}

			_screenProfilePopupCreate.visible = false;

			SoundManager2.GOPlaySound("33-fermeture popup", false);

			// Selection reuses _profileIndex, which is the slot just filled when one was found.
			_game.currentPlayer = GameData.SelectPlayerSlot(_profileIndex - 1);

			_stage.removeChild(_screenProfile);
			
			ShowScenario();
		}
	}

	void OnProfileCreateButtonCancelClick(CEvent e)
	{
		_screenProfilePopupCreate.visible = false;

		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
		ShowProfileButtons();
		ShowCreateAndBackButtons();
	}

	void OnProfileDeleteButtonYesClick(CEvent e)
	{
		// Deletes, compacts and saves, then redraws the slots from the deleted one through slot 7
		// using GameData; slots before it are left as drawn. Deleting slot 3, for example, redraws
		// slots 3 to 7.
		GameData.DeletePlayerSlot(_profileIndex - 1);
		GameData.TrimEmptySlots();
		GameData.Save();

		for (int i = _profileIndex - 1; i < 7; ++i)
		{
			MovieClip button = _screenProfile.getChildByName<MovieClip>("btnProfile" + (i+1));

			DataPlayer player = GameData.SelectPlayerSlot(i);
			if (player == null)
			{
				button.gotoAndStop(1);
			}
			else
			{
				button.gotoAndStop(3);
				button.getChildByName<TextField>("nom").text = player.name;

				MovieClip btnDelete = button.getChildByName<MovieClip>("btnDelete");
				btnDelete.gotoAndStop(1);
			}
		}
	
		_screenProfilePopupDelete.visible = false;

		SoundManager2.GOPlaySound("33-fermeture popup", false);

		ShowProfileButtons();
		ShowCreateAndBackButtons();
	}

	void OnProfileDeleteButtonNoClick(CEvent e)
	{
		_screenProfilePopupDelete.visible = false;
		
		SoundManager2.GOPlaySound("33-fermeture popup", false);
		
		ShowProfileButtons();
		ShowCreateAndBackButtons();
	}

	void OnProfilePasswordButtonOKClick(CEvent e)
	{
		string text = _screenProfilePopupPassword.getChildByName<TextField>("input").text;

		// The entry is compared with the TUTOR_PASSWORD environment variable when it is set,
		// otherwise with Constants.TUTOR_PASSWORD. A match opens the scenario picker for the tutor
		// player chosen in OnProfileButtonClick. A mismatch tints the bullets red, and a 1 s timer
		// tween then calls OnPasswordBad to restore the colour.
		if (text == (System.Environment.GetEnvironmentVariable("TUTOR_PASSWORD") ?? Constants.TUTOR_PASSWORD))
		{
			_screenProfilePopupPassword.visible = false;

			_stage.removeChild(_screenProfile);
			
			SoundManager2.GOPlaySound("33-fermeture popup", false);
			
			ShowScenario();
		}
		else
		{
			_screenProfilePopupPassword.getChildByName<TextField>("input2").textFormat.color = Color.red;
			_stage.focus = _screenProfilePopupPassword.getChildByName<TextField>("input2");
			
			Hashtable args = new Hashtable();
			args.Add("time", 1.0);
			args.Add("onCompleteGameObject", this.gameObject);
			args.Add("onCompleteGameMethod", "OnPasswordBad");
			Tweener.addTween(_screenProfilePopupPassword, args);
		}
	}

	void OnPasswordBad()
	{
		_screenProfilePopupPassword.getChildByName<TextField>("input2").textFormat.color = _colorInput;
	}

	void OnProfilePasswordButtonCancelClick(CEvent e)
	{
		_screenProfilePopupPassword.visible = false;

		SoundManager2.GOPlaySound("33-fermeture popup", false);

		ShowProfileButtons();
		ShowCreateAndBackButtons();
	}

	void OnProfileMessageButtonOKClick(CEvent e)
	{
		_screenProfilePopupMessage.visible = false;

		SoundManager2.GOPlaySound("33-fermeture popup", false);

		ShowProfileButtons();
		ShowCreateAndBackButtons();
	}

	/// <summary>
	/// Slots with a delete button keep frame 3 and switch the delete art from idle frame 1 to hover
	/// frame 2. Other filled slots show the btn_hover overlay, or go to frame 4 when there is none,
	/// and play the hover sound. Empty slots get no hover.
	/// </summary>
	void OnProfileButtonEnter(CEvent e)
	{
		MovieClip button = e.currentTarget as MovieClip;

		MovieClip btnDelete = null;
		if (e.target is MovieClip)
		{
			btnDelete = button.getChildByName<MovieClip>("btnDelete");
		}

		if (btnDelete != null)
		{
			button.gotoAndStop(3);

			if (btnDelete.currentFrame == 1)
			{
				btnDelete.gotoAndStop(2);
			}
		}
		else
		{
			if (button.currentFrame == 3)
			{
				MovieClip hover = button.getChildByName<MovieClip>("btn_hover");
				if (hover != null)
				{
					hover.mouseChildrenEnabled = false;
					hover.visible = true;
				}
				else
				{
					button.gotoAndStop(4);
				}

				SoundManager2.GOPlaySound("22-Survol bouton", false);
			}
		}
	}

	/// <summary>
	/// Undoes OnProfileButtonEnter: the delete art goes back to frame 1, and the overlay is hidden
	/// or frame 3 is restored.
	/// </summary>
	void OnProfileButtonLeave(CEvent e)
	{
		MovieClip button = e.currentTarget as MovieClip;

		MovieClip btnDelete = null;
		if (e.target is MovieClip)
		{
			btnDelete = button.getChildByName<MovieClip>("btnDelete");
		}

		if ((btnDelete != null) && (btnDelete.currentFrame == 2))
		{
			btnDelete.gotoAndStop(1);
		}

		if (button.currentFrame == 3)
		{
			MovieClip hover = button.getChildByName<MovieClip>("btn_hover");
			if (hover != null)
			{
				hover.visible = false;
			}
			else
			{
				button.gotoAndStop(3);
			}
		}
	}

	/// <summary>
	/// Generic two-frame button with frame 1 idle and frame 2 hovered. It acts on currentTarget,
	/// the clip the listener was added to, not on a child under the pointer.
	/// </summary>
	void OnButtonEnter(CEvent e)
	{
		SoundManager2.GOPlaySound("22-Survol bouton", false);
		(e.currentTarget as MovieClip).gotoAndStop(2);
	}

	void OnButtonLeave(CEvent e)
	{
		(e.currentTarget as MovieClip).gotoAndStop(1);
	}

	/// <summary>
	/// Tweener calls back by method name, so the clip and the optional callback travel in a
	/// TweenParams to OnScreenFadeEnd, which runs the callback when the 0.7 s fade to alpha 1 ends.
	/// </summary>
	void FadeScreenIn(MovieClip screen, Function callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("time", 0.7);
		args.Add("alpha", 1);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnScreenFadeEnd");
		args.Add("onCompleteGameObjectParams", new TweenParams(screen, callback));
		Tweener.addTween(screen, args);
	}

	/// <summary>
	/// Same as FadeScreenIn but fades to alpha 0, over 0.7 s by default. The clip is not removed
	/// here; callers do that in their callback.
	/// </summary>
	void FadeScreenOut(MovieClip screen, Function callback = null, float time = 0.7f)
	{
		Hashtable args = new Hashtable();
		args.Add("time", time);
		args.Add("alpha", 0);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnScreenFadeEnd");
		args.Add("onCompleteGameObjectParams", new TweenParams(screen, callback));
		Tweener.addTween(screen, args);
	}

	/// <summary>
	/// Fades in over 0.7 s, then OnScreenFadeInToOut waits 1 s and fades out over 0.7 s, so the
	/// callback runs 2.4 s after the call.
	/// </summary>
	void FadeScreen(MovieClip screen, Function callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("time", 0.7);
		args.Add("alpha", 1);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnScreenFadeInToOut");
		args.Add("onCompleteGameObjectParams", new TweenParams(screen, callback));
		Tweener.addTween(screen, args);
	}

	void OnScreenFadeInToOut(TweenParams vars)
	{
		Hashtable args = new Hashtable();
		args.Add("delay", 1.0);
		args.Add("time", 0.7);
		args.Add("alpha", 0);
		args.Add("onCompleteGameObject", this.gameObject);
		args.Add("onCompleteGameMethod", "OnScreenFadeEnd");
		args.Add("onCompleteGameObjectParams", vars);
		Tweener.addTween(vars.Clip, args);
	}

	void OnScreenFadeEnd(TweenParams vars)
	{
		// A null callback is allowed and simply ends the chain.
		if (vars.Callback != null)
		{
			vars.Callback();
		}
	}

	/// <summary>
	/// Parameterless callback run when a screen fade finishes.
	/// </summary>
	public delegate void Function ();

	/// <summary>
	/// Bundles the faded clip and its callback into the single parameter that Tweener passes to
	/// completion methods.
	/// </summary>
	public struct TweenParams
	{
		public MovieClip Clip;
		public Function Callback;

		public TweenParams(MovieClip clip, Function callback)
		{
			this.Clip = clip;
			this.Callback = callback;
		}
	}
}
