using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: registers the two scenes and builds what their scene files hold, with blank
/// placeholders for the art. "Loading" comes first and loads "MainScene" on top of it.
/// </summary>
public static class Levels
{
	// Each scene exists for both sexes (_H and _F); the place sets where it stands on screen.
	static readonly string[] SCENES = { "Scene_Bathroom_Medecine", "Scene_Bedroom_Clean", "Scene_Kitchen_Eat", "Scene_Outside_Walk", "Scene_Outside_Neutral" };
	static readonly Place[] PLACES = { Place.Left, Place.Right, Place.Middle, Place.Left, Place.Middle };

	public static void Register()
	{
		Application.RegisterLevel("Loading", BuildLoading);
		Application.RegisterLevel("MainScene", BuildMainScene);
	}

	static void BuildLoading()
	{
		new GameObject("Loading Camera", typeof(Camera), typeof(LoadingScreen));
	}

	static void BuildMainScene()
	{
		// The camera comes first: its overlay makes the stage that the others wake up to.
		GameObject mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(MovieClipOverlayCameraBehaviour));
		new GameObject("Tuto", typeof(Tuto));
		GameObject gameObj = new GameObject("Game", typeof(Game), typeof(ScenesManager), typeof(ScenariosManager), typeof(ScenarioManager), typeof(ActivitiesManager), typeof(Screens), typeof(DatabaseManager), typeof(AudioSource), typeof(SoundManager2), typeof(FXManager), typeof(HudGUI), typeof(HudFake));
		GameObject hudObj = new GameObject("Hud", typeof(Hud));

		Game game = gameObj.GetComponent<Game>();
		game.hud = hudObj.GetComponent<Hud>();
		game.camera = mainCamera.GetComponent<Camera>();
		game.screens = gameObj.GetComponent<Screens>();
		game.light = new GameObject("Light", typeof(Light)).GetComponent<Light>();

		SoundManager2 sound = gameObj.GetComponent<SoundManager2>();
		sound._bPlayFx = true;
		sound._bPlayMusic = true;

		hudObj.GetComponent<Hud>().prefabWheel = Prefab(new GameObject("Wheel", typeof(WheelActivity)));

		ScenesManager scenesManager = gameObj.GetComponent<ScenesManager>();
		scenesManager.windowLeft = Drawn("Window Left", null, 1);
		scenesManager.windowRight = Drawn("Window Right", null, 1);
		scenesManager.zoneLeft = Zone("Zone Left", -6);
		scenesManager.zoneMiddle = Zone("Zone Middle", 0);
		scenesManager.zoneRight = Zone("Zone Right", 6);
		scenesManager.flashLeft = Drawn("Flash Left", null, 0);
		scenesManager.flashMiddle = Drawn("Flash Middle", null, 0);
		scenesManager.flashRight = Drawn("Flash Right", null, 0);
		scenesManager.animBackache = Backache("AnimBackache");
		scenesManager.animBackacheF = Backache("AnimBackacheF");
		scenesManager.scenes = new List<GameObject>();
		for (int i = 0; i < SCENES.Length; i++)
		{
			scenesManager.scenes.Add(ScenePrefab(SCENES[i] + "_H", PLACES[i]));
			scenesManager.scenes.Add(ScenePrefab(SCENES[i] + "_F", PLACES[i]));
		}

		// The fifteen effects, each named as its inspector slot (fxBadLeft ... fxPainRight).
		FXManager fxManager = gameObj.GetComponent<FXManager>();
		foreach (FieldInfo field in typeof(FXManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			field.SetValue(fxManager, Effect(field.Name));
		}

		// The debug grid: four groups of three scenes, set as its serialized field would be.
		GroupActivityTemp[] grid = new GroupActivityTemp[4];
		for (int i = 0; i < grid.Length; i++)
		{
			grid[i] = new GroupActivityTemp();
			for (int j = 0; j < 3; j++)
			{
				string scene = SCENES[(i + j) % SCENES.Length] + (i % 2 == 0 ? "_H" : "_F");
				grid[i].listActivities[j] = new ActivityTemp { name = scene, scene = scene };
			}
		}
		HudFake hudFake = gameObj.GetComponent<HudFake>();
		typeof(HudFake).GetField("_activities", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hudFake, grid);

		// The debug panels start unticked.
		hudFake.enabled = false;
		gameObj.GetComponent<HudGUI>().enabled = false;

		GameObject perso1 = new GameObject("perso1", typeof(MeshFilter), typeof(Renderer));
		GameObject perso2 = new GameObject("perso2", typeof(MeshFilter), typeof(Renderer));
		perso2.GetComponent<MeshFilter>().mesh = new Mesh { name = "mesh perso2" };
		perso2.renderer.material = new Material { name = "material perso2" };
		CharactersManager characters = new GameObject("Characters", typeof(CharactersManager)).GetComponent<CharactersManager>();
		characters.perso1 = perso1;
		characters.perso2 = perso2;
	}

	static GameObject Prefab(GameObject template)
	{
		Application.RegisterPrefab(template);
		return template;
	}

	/// <summary>
	/// A blank placeholder for drawn art: an object with a renderer at the given alpha.
	/// </summary>
	static GameObject Drawn(string name, Transform parent, float alpha)
	{
		GameObject drawn = new GameObject(name, typeof(Renderer));
		drawn.transform.parent = parent;
		drawn.renderer.material.color = new Color(1, 1, 1, alpha);
		return drawn;
	}

	static GameObject Zone(string name, float x)
	{
		GameObject zone = new GameObject(name);
		zone.transform.position = new Vector3(x, 0, 0);
		return zone;
	}

	static GameObject Backache(string name)
	{
		GameObject anim = new GameObject(name, typeof(Animation), typeof(AnimBackache));
		anim.GetComponent<AnimBackache>().character = Drawn("character", anim.transform, 1);
		return anim;
	}

	/// <summary>
	/// A scene: its animation (a blank clip of 2 s) moves a character that can be retextured.
	/// </summary>
	static GameObject ScenePrefab(string name, Place place)
	{
		GameObject prefab = Prefab(new GameObject(name, typeof(Scene)));
		GameObject animObj = new GameObject("anim", typeof(Animation));
		animObj.transform.parent = prefab.transform;
		Animation anim = animObj.GetComponent<Animation>();
		anim.clip = new AnimationClip { name = name, length = 2 };
		Drawn("character", animObj.transform, 1);

		Scene scene = prefab.GetComponent<Scene>();
		scene.place = place;
		scene.animations = new Animation[] { anim };
		return prefab;
	}

	/// <summary>
	/// A feedback effect: two particle systems and an image that travel along the effect's path.
	/// </summary>
	static GameObject Effect(string name)
	{
		GameObject fx = new GameObject(name, typeof(ParticlesFX), typeof(iTweenPath));
		ParticlesFX particlesFX = fx.GetComponent<ParticlesFX>();
		particlesFX.particles = Child("particles", fx, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		particlesFX.particlesTrail = Child("particlesTrail", fx, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		particlesFX.image = Drawn("image", fx.transform, 0);
		particlesFX.tweenPath = name;

		iTweenPath path = fx.GetComponent<iTweenPath>();
		path.pathName = name;
		path.nodes.Add(new Vector3(0, 0, 0));
		path.nodes.Add(new Vector3(0, 4, 0));
		return fx;
	}

	static GameObject Child(string name, GameObject parent, System.Type component)
	{
		GameObject child = new GameObject(name, component);
		child.transform.parent = parent.transform;
		return child;
	}
}
