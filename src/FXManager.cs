/*
 * Copies fifteen inspector-assigned effect objects into static fields on Awake, so that GetFX can
 * pick one by feedback kind and screen place without a component reference. Five feedback kinds
 * times three places give the fifteen pairs. The statics stay null until an Awake has run, and a
 * later instance's Awake overwrites them.
 */
using UnityEngine;

public class FXManager : MonoBehaviour {
	
	public GameObject fxBadLeft;
	public GameObject fxBadMiddle;
	public GameObject fxBadRight;
	
	public GameObject fxGoodLeft;
	public GameObject fxGoodMiddle;
	public GameObject fxGoodRight;
	
	public GameObject fxMentalLeft;
	public GameObject fxMentalMiddle;
	public GameObject fxMentalRight;
	
	public GameObject fxFatigueLeft;
	public GameObject fxFatigueMiddle;
	public GameObject fxFatigueRight;
	
	public GameObject fxPainLeft;
	public GameObject fxPainMiddle;
	public GameObject fxPainRight;
	
	public static GameObject FXBadLeft;
	public static GameObject FXBadMiddle;
	public static GameObject FXBadRight;
	
	public static GameObject FXGoodLeft;
	public static GameObject FXGoodMiddle;
	public static GameObject FXGoodRight;
	
	public static GameObject FXMentalLeft;
	public static GameObject FXMentalMiddle;
	public static GameObject FXMentalRight;
	
	public static GameObject FXFatigueLeft;
	public static GameObject FXFatigueMiddle;
	public static GameObject FXFatigueRight;
	
	public static GameObject FXPainLeft;
	public static GameObject FXPainMiddle;
	public static GameObject FXPainRight;
	

	/// <summary>
	/// Each static mirrors the instance field of the same name, so a field left unassigned in the
	/// inspector leaves its static null.
	/// </summary>
	public void Awake() {
		FXBadLeft = fxBadLeft;
		FXBadMiddle = fxBadMiddle;
		FXBadRight = fxBadRight;
		
		FXGoodLeft = fxGoodLeft;
		FXGoodMiddle = fxGoodMiddle;
		FXGoodRight = fxGoodRight;
		
		FXMentalLeft = fxMentalLeft;
		FXMentalMiddle = fxMentalMiddle;
		FXMentalRight = fxMentalRight;
		
		FXFatigueLeft = fxFatigueLeft;
		FXFatigueMiddle = fxFatigueMiddle;
		FXFatigueRight = fxFatigueRight;
		
		FXPainLeft = fxPainLeft;
		FXPainMiddle = fxPainMiddle;
		FXPainRight = fxPainRight;		
	}
	
	/// <summary>
	/// Each case breaks out to the final return, so a feedback or place outside the listed values
	/// yields null. For example, Feedback.Good with Place.Middle yields FXGoodMiddle.
	/// </summary>
	public static GameObject GetFX(Feedback feedback, Place place) {
		switch(feedback) {
			case Feedback.Bad:
				if(place==Place.Left) return FXBadLeft;
				else if(place==Place.Middle) return FXBadMiddle;
				else if(place==Place.Right) return FXBadRight;
				// Reached only when place matched none of Left, Middle or Right.
				break;
			case Feedback.Good:
				if(place==Place.Left) return FXGoodLeft;
				else if(place==Place.Middle) return FXGoodMiddle;
				else if(place==Place.Right) return FXGoodRight;
				break;
			case Feedback.MentalIncrease:
				if(place==Place.Left) return FXMentalLeft;
				else if(place==Place.Middle) return FXMentalMiddle;
				else if(place==Place.Right) return FXMentalRight;
				break;
			case Feedback.FatigueIncrease:
				if(place==Place.Left) return FXFatigueLeft;
				else if(place==Place.Middle) return FXFatigueMiddle;
				else if(place==Place.Right) return FXFatigueRight;
				break;
			case Feedback.PainIncrease:
				if(place==Place.Left) return FXPainLeft;
				else if(place==Place.Middle) return FXPainMiddle;
				else if(place==Place.Right) return FXPainRight;
				break;
		}
		return null;
	}
}
