// Stand-in for uniSWF's MovieClipOverlayCameraBehaviour: the behaviour on the main camera that
// owns the Stage; each frame it advances the playing clips on the stage, sends ENTER_FRAME to their
// listeners and runs the Tweener. Nothing is drawn.
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using UnityEngine;

public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
	public static MovieClipOverlayCameraBehaviour instance;

	Stage _stage;

	public Stage stage { get { return _stage; } }

	void Awake()
	{
		instance = this;
		_stage = new Stage();
		Tweener.tweens.Clear();
	}

	void Update()
	{
		Advance(_stage);
		Tweener.update(Time.deltaTime);
	}

	static void Advance(DisplayObjectContainer container)
	{
		foreach (DisplayObject child in container.children.ToArray())
		{
			MovieClip clip = child as MovieClip;
			if (clip != null && clip.playing) clip.nextFrame();
			if (child.hasListeners(CEvent.ENTER_FRAME)) child.notify(new CEvent(CEvent.ENTER_FRAME) { target = child });
			if (child is DisplayObjectContainer) Advance((DisplayObjectContainer)child);
		}
	}
}
