/*
 * Places scene prefabs in left, middle or right zones and plays them as feedback to player
 * actions. ShowScene fades a scene in (and the side window out) and starts it. The Scene calls
 * EndScene when its clips finish, which either plays the backache sequence or goes straight to
 * HideScene. The backache sequence flashes the zone, swaps the scene's animations for a
 * sex-specific backache animation, then hides the scene. SceneHided clears _scenePlaying, which
 * blocks overlapping scenes, and resumes the game's popup, message or day-time flow.
 * InitAnimBackache must run before ShowScene or ShowBackache use _animBackache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenesManager : MonoBehaviour
{
	/// <summary>
	/// Seconds for scene and window fades; FLASH_TIME is the length of each flash fade.
	/// </summary>
	public const double FADE_TIME = 1;
	public const double FLASH_TIME = 0.5;

	public GameObject windowLeft;
	public GameObject windowRight;
	public GameObject zoneLeft;
	public GameObject zoneMiddle;
	public GameObject zoneRight;
	public GameObject flashLeft;
	public GameObject flashMiddle;
	public GameObject flashRight;
	public GameObject animBackache;
	public GameObject animBackacheF;
	public List<GameObject> scenes;
	/// <summary>
	/// Scene instances keyed by prefab name. Every other method looks scenes up by this key, and
	/// Dictionary.Add in InitScene throws on duplicate names.
	/// </summary>
	private Dictionary<string, GameObject> _mapScenes;
	private Game _game;
	/// <summary>
	/// Set while a scene is shown; ShowScene and ShowBackache do nothing further while it is true,
	/// and only SceneHided clears it.
	/// </summary>
	private bool _scenePlaying;
	private Feedback _feedback;
	private GameObject _animBackache;
	/// <summary>
	/// The transparent shader is used during fades, and the unlit cutout shader once a fade-in has
	/// completed.
	/// </summary>
	private Shader _shaderTransparence;
	private Shader _shaderUnlit;
	private bool _showBackache;
	/// <summary>
	/// HUD permanent message saved by ShowBackache and restored in SceneHided.
	/// </summary>
	private string _messageBackup;
	private bool _backacheEnabled;
	/// <summary>
	/// Texture of the current scene's character, copied onto the backache character in
	/// SceneFlashed.
	/// </summary>
	private Texture _characterTexture;

	public bool scenePlaying
	{
		get
		{
			return _scenePlaying;
		}
	}

	void Awake()
	{
		// Requires an object named "Game" with a Game component when this object wakes.
		_game = GameObject.Find("Game").GetComponent<Game>();

		_scenePlaying = false;
		_shaderTransparence = Shader.Find("Transparent/VertexLit with Z");
		_shaderUnlit = Shader.Find("Unlit/Transparent Cutout");

		_mapScenes = new Dictionary<string, GameObject>();
		// Both backache animations start hidden; InitAnimBackache later picks one from the
		// player's sex.
		animBackache.SetActive(false);
		animBackacheF.SetActive(false);
		scenes.ForEach(InitScene);
	}

	public void InitAnimBackache()
	{
		if(_game.playerSex == Sex.Male)
		{
			_animBackache = animBackache;
		} else
		{
			_animBackache = animBackacheF;
		}
	}

	void InitScene(GameObject prefab)
	{
		GameObject sceneInstance = Instantiate(prefab) as GameObject;
		// Keeps the prefab name, without the "(Clone)" suffix Instantiate adds, so the map key and
		// the name Scene sends to EndScene match the ids callers use.
		sceneInstance.name = prefab.name;
		sceneInstance.GetComponent<Scene>().scenesManager = this;

		switch (sceneInstance.GetComponent<Scene>().place)
		{
		case Place.Left:
			sceneInstance.transform.position = zoneLeft.transform.position;
			break;
		case Place.Middle:
			sceneInstance.transform.position = zoneMiddle.transform.position;
			break;
		case Place.Right:
			sceneInstance.transform.position = zoneRight.transform.position;
			break;
		}

		_mapScenes.Add(sceneInstance.name, sceneInstance);

		// Instances start hidden, with the fade shader and alpha 0 applied instantly, so the first
		// fade-in starts from invisible.
		ObjectUtils.SetShader(sceneInstance.transform, _shaderTransparence);

		ObjectUtils.SetVisible(sceneInstance.transform, false);
		iTween.FadeTo(sceneInstance, iTween.Hash("alpha", 0, "time", 0d));
	}

	public void ShowSceneWithoutFeedback(string id)
	{
		// Unlike ShowScene, this neither checks the lock nor sets _feedback or _backacheEnabled,
		// so EndScene acts on the values left by the previous ShowScene.
		_scenePlaying = true;
		
		GameObject scene = _mapScenes[id];
		Scene sceneComponent = scene.GetComponent<Scene>();

		// Side scenes fade their window overlay out so the scene behind shows; middle scenes have
		// no window.
		switch (sceneComponent.place)
		{
		case Place.Left:
			iTween.FadeTo(windowLeft, iTween.Hash("alpha", 0, "time", FADE_TIME));
			break;
		case Place.Middle:
			break;
		case Place.Right:
			iTween.FadeTo(windowRight, iTween.Hash("alpha", 0, "time", FADE_TIME));
			break;
		}

		ObjectUtils.SetVisible(scene.transform, true);
		// When the fade completes, iTween calls SceneShown on this object with the scene.
		iTween.FadeTo(scene, iTween.Hash("alpha", 1, "time", FADE_TIME, "oncompletetarget", gameObject, "oncomplete", "SceneShown", "oncompleteparams", scene));

		sceneComponent.Play();
	}

	public void ShowScene(string id, Feedback feedback, bool backacheEnabled = true)
	{
		// A scene already playing turns the whole call, feedback included, into a no-op.
		if(_scenePlaying)
		{
			return;
		}

		_game.hud.ShowMessage(false);
		_scenePlaying = true;
		_feedback = feedback;
		_backacheEnabled = backacheEnabled;

		GameObject scene = _mapScenes[id];
		Scene sceneComponent = scene.GetComponent<Scene>();

		_characterTexture = sceneComponent.textureCharacter;

		// For negative feedback, the backache animation is parented to the scene and placed on the
		// character's local position and rotation, ready for PlayBackache. It stays hidden until
		// SceneFlashed, and the scene needs a character child here.
		if(_feedback == Feedback.Bad || _feedback == Feedback.PainIncrease || _feedback == Feedback.FatigueIncrease)
		{
			_animBackache.SetActive(false);
			_animBackache.transform.parent = scene.transform;
			_animBackache.transform.localPosition = sceneComponent.character.transform.localPosition;
			_animBackache.transform.rotation = sceneComponent.character.transform.rotation;
		}

		switch (sceneComponent.place)
		{
		case Place.Left:
			iTween.FadeTo(windowLeft, iTween.Hash("alpha", 0, "time", FADE_TIME));
			break;
		case Place.Middle:
			// Middle scenes override the backache position with a fixed local offset, whatever the
			// feedback.
			_animBackache.transform.localPosition = new Vector3(1.750018f, -2.485474f, -150.9093f);
			break;
		case Place.Right:
			iTween.FadeTo(windowRight, iTween.Hash("alpha", 0, "time", FADE_TIME));
			break;
		}

		ObjectUtils.SetVisible(scene.transform, true);
		iTween.FadeTo(scene, iTween.Hash("alpha", 1, "time", FADE_TIME, "oncompletetarget", gameObject, "oncomplete", "SceneShown", "oncompleteparams", scene));

		sceneComponent.Play();

		// With backache enabled, only positive feedback gets particles and sound here, because
		// negative feedback waits for the backache sequence in EndScene. With it disabled, any
		// feedback that has an FX plays it now with a positive or negative sound.
		if(_backacheEnabled)
		{
			if(_feedback == Feedback.Good || _feedback == Feedback.MentalIncrease)
			{
				GameObject fx = FXManager.GetFX(_feedback, sceneComponent.place);

				if(fx != null)
				{
					ParticlesFX fxAnim = fx.GetComponent<ParticlesFX>();
					fxAnim.Play(Vector3.zero, gameObject);
					SoundManager2.GOPlaySound("15-Feedback positif", false, 0);
				}
			}
		} else
		{
			GameObject fx = FXManager.GetFX(_feedback, sceneComponent.place);
			
			if(fx != null)
			{
				ParticlesFX fxAnim = fx.GetComponent<ParticlesFX>();
				fxAnim.Play(Vector3.zero, gameObject);
				if(_feedback == Feedback.Good || _feedback == Feedback.MentalIncrease)
				{
					SoundManager2.GOPlaySound("15-Feedback positif", false, 0);
				} else
				{
					SoundManager2.GOPlaySound("16-Feedback négatif", false, 0);
				}
			}
		}
	}

	public void SceneShown(GameObject scene)
	{
		// Called by iTween at the end of the fade-in; the unlit shader replaces the fade shader
		// while the scene plays.
		ObjectUtils.SetShader(scene.transform, _shaderUnlit);
	}

	public void EndScene(string id)
	{
		// For example, PainIncrease with backache enabled goes to PlayBackache, whose last tween
		// calls HideScene later, while Good goes straight to HideScene.
		if(_backacheEnabled && (_feedback == Feedback.Bad || _feedback == Feedback.PainIncrease || _feedback == Feedback.FatigueIncrease))
		{
			PlayBackache(id);
		} else
		{
			HideScene(id);
		}
	}

	public void HideScene(string id)
	{
		GameObject scene = _mapScenes[id];

		// Switches back to the transparent shader so the alpha fade-out is visible.
		ObjectUtils.SetShader(scene.transform, _shaderTransparence);

		// Side windows fade back in while the scene fades out; each listed place ends in
		// SceneHided.
		switch (scene.GetComponent<Scene>().place)
		{
		case Place.Left:
			iTween.FadeTo(windowLeft, iTween.Hash("alpha", 1, "time", FADE_TIME));
			iTween.FadeTo(scene, iTween.Hash("alpha", 0, "time", FADE_TIME, "oncompletetarget", gameObject, "oncomplete", "SceneHided", "oncompleteparams", scene));
			break;
		case Place.Middle:
			iTween.FadeTo(scene, iTween.Hash("alpha", 0, "time", FADE_TIME, "oncompletetarget", gameObject, "oncomplete", "SceneHided", "oncompleteparams", scene));
			break;
		case Place.Right:
			iTween.FadeTo(windowRight, iTween.Hash("alpha", 1, "time", FADE_TIME));
			iTween.FadeTo(scene, iTween.Hash("alpha", 0, "time", FADE_TIME, "oncompletetarget", gameObject, "oncomplete", "SceneHided", "oncompleteparams", scene));
			break;
		}
	}

	public void SceneHided(GameObject scene)
	{
		// The scene is hidden, the lock released and the backache animation hidden before the game
		// flow continues.
		ObjectUtils.SetVisible(scene.transform, false);
		_scenePlaying = false;
		_animBackache.SetActive(false);

		// This runs only after ShowBackache: it unpauses the game and restores the saved HUD
		// message.
		if (_showBackache)
		{
			_showBackache = false;
			_game.pause = false;
			_game.hud.SetMessage(_messageBackup, true);
			_messageBackup = null;
		}

		// A pending popup takes priority, then a pending message, otherwise day time resumes; the
		// last two cases also show the HUD message and tutorial activities.
		if (_game.IsPopupToShow())
		{
			StartCoroutine(_game.ShowPopup());
		} else
		{
			if(_game.IsMessageToShow())
			{
				_game.hud.ShowMessage(true);
				_game.hud.SetTutoActivities();
				StartCoroutine(_game.ShowMessage());
			} else
			{
				_game.hud.ShowMessage(true);
				_game.hud.SetTutoActivities();
				StartCoroutine(_game.UpdateDayTime());
			}
		}
	}

	public void ShowBackache(Feedback feedback, string textID)
	{
		// These are set before the _scenePlaying check below, so if a scene is already playing
		// they stay in place until that scene's SceneHided restores them.
		_showBackache = true;
		_game.pause = true;
		_messageBackup = _game.hud.permanentMessage;

		string text = ScenarioManager.GetTextById(textID);
		_game.hud.SetMessage(text, false);

		string[] scenes = new string[] { "Scene_Bathroom_Medecine", "Scene_Bedroom_Clean", "Scene_Kitchen_Eat", "Scene_Outside_Walk" };
		string[] scenesH = new string[] { "Scene_Bathroom_Medecine_H", "Scene_Bedroom_Clean_H", "Scene_Kitchen_Eat_H", "Scene_Outside_Walk_H" };
		string[] scenesF = new string[] { "Scene_Bathroom_Medecine_F", "Scene_Bedroom_Clean_F", "Scene_Kitchen_Eat_F", "Scene_Outside_Walk_F" };

		// The sex-specific list always replaces the base list, so the base names are never picked.
		// Random.Range on ints excludes the maximum, giving an index from 0 to 3.
		if(_game.playerSex == Sex.Male)
		{
			scenes = scenesH;
		} else
		{
			scenes = scenesF;
		}

		string idScene = scenes[ Random.Range(0, scenes.Length) ];

		if(_scenePlaying)
		{
			return;
		}
		
		_scenePlaying = true;
		_feedback = feedback;
		
		GameObject scene = _mapScenes[idScene];
		Scene sceneComponent = scene.GetComponent<Scene>();
		_characterTexture = sceneComponent.textureCharacter;

		_animBackache.SetActive(false);
		_animBackache.transform.parent = scene.transform;
		_animBackache.transform.localPosition = sceneComponent.character.transform.localPosition;
		_animBackache.transform.rotation = sceneComponent.character.transform.rotation;

		switch (sceneComponent.place)
		{
		case Place.Left:
			iTween.FadeTo(windowLeft, iTween.Hash("alpha", 0, "time", FADE_TIME));
			break;
		case Place.Middle:
			_animBackache.transform.localPosition = new Vector3(1.750018f, -2.485474f, -150.9093f);
			break;
		case Place.Right:
			iTween.FadeTo(windowRight, iTween.Hash("alpha", 0, "time", FADE_TIME));
			break;
		}
		
		ObjectUtils.SetVisible(scene.transform, true);
		// This fade has no completion callback, so the scene keeps the transparent shader.
		// PlayBackache starts at once and runs its flash alongside this fade-in.
		iTween.FadeTo(scene, iTween.Hash("alpha", 1, "time", FADE_TIME));

		PlayBackache(idScene);
	}

	public void PlayBackache(string id)
	{
		GameObject flash = null;
		GameObject scene = _mapScenes[id];
		Scene sceneComponent = scene.GetComponent<Scene>();
		// FXManager.GetFX must return an object for this feedback and place, since its component
		// is fetched directly.
		ParticlesFX fxAnim = FXManager.GetFX(_feedback, sceneComponent.place).GetComponent<ParticlesFX>();

		switch (sceneComponent.place)
		{
		case Place.Left:
			flash = flashLeft;
			break;
		case Place.Middle:
			flash = flashMiddle;
			break;
		case Place.Right:
			flash = flashRight;
			break;
		}
		
		if(flash != null)
		{
			// Scene and FX travel together because oncompleteparams carries a single value.
			Hashtable hashtable = new Hashtable();
			hashtable.Add("scene", scene);
			hashtable.Add("fx", fxAnim);

			// With FLASH_TIME 0.5, the flash fades in over 0.5 s and then calls SceneFlashed. At
			// 0.6 s it fades out over 0.5 s, and a third tween starting at 2 s calls HideScene(id)
			// when it completes.
			iTween.FadeTo(flash, iTween.Hash("alpha", 1, "time", FLASH_TIME, "oncompletetarget", gameObject, "oncomplete", "SceneFlashed", "oncompleteparams", hashtable));
			iTween.FadeTo(flash, iTween.Hash("delay", FLASH_TIME + 0.1, "alpha", 0, "time", FLASH_TIME));
			iTween.FadeTo(flash, iTween.Hash("delay", FLASH_TIME * 4, "oncompletetarget", gameObject, "oncomplete", "HideScene", "oncompleteparams", id));
		}
	}

	public void SceneFlashed(Hashtable hashtable)
	{
		// Runs at the flash peak, so the swap from scene animations to the backache animation
		// happens behind the flash.
		Scene scene = ((GameObject)hashtable["scene"]).GetComponent<Scene>();
		scene.HideAnimations();

		_animBackache.SetActive(true);

		if (_characterTexture != null)
		{
			// Gives the backache character the same texture as the scene's character.
			_animBackache.GetComponent<AnimBackache>().character.GetComponentInChildren<Renderer>().material.mainTexture = _characterTexture;
		}

		((ParticlesFX)hashtable["fx"]).Play(Vector3.zero, gameObject);
		SoundManager2.GOPlaySound("16-Feedback négatif", false, 0);
	}

	void OnFXEnd()
	{
		Hud hud = GameObject.Find("Hud").GetComponent<Hud>();
		Game game = GameObject.Find("Game").GetComponent<Game>();

		if(hud != null && game != null)
		{
			// The "sante" value is unboxed as a float and then truncated, so 72.9 becomes 72.
			hud.SetHealth((int)(float)game.variables["sante"], true);
		}
	}
}
