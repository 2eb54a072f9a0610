/*
 * Creates the tutorial HUD MovieClip from the UI SWF in Awake, scaled, stopped and hidden, and
 * stores the overlay camera's stage.
 */
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;
using pumpkin.tweener;

public class Tuto : MonoBehaviour
{
	private float 						_widthRatio;
	private float 						_heightRatio;
	
	private Stage 						_stage;
	private MovieClip 					_tuto;
	
	private void Awake()
	{
		_stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		_tuto = new MovieClip("SWF/UI.swf:Hud_Tuto");
		_tuto.scaleX = _widthRatio;
		_tuto.scaleY = _widthRatio;
		_tuto.stop();
		_tuto.visible = false;
	}
}
