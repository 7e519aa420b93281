/*
 * End-of-mission summary. OnActivate sets pendingPay to payment plus bonus and starts Cutscene.
 * Cutscene reveals three lines with sound and animation, then drains pendingPay. Update shows
 * playerCash minus pendingPay each frame, so the shown cash climbs as the coroutine counts down.
 * In freeplay the fields show dashes and no count runs. OnDone chooses the next scene.
 */
using UnityEngine;
using System.Collections;

public class SummaryWindow : GuiWindow 
{
	public TextMesh amountText;
	public TextMesh playerCashText;
	public TextMesh contractName;
	public TextMesh bonusCashText;
	public TextMesh costsCashText;
	public AudioClip soundEffect1;
	public AudioClip soundEffectClick;
	
	/// <summary>
	/// Amount still held back from the displayed cash. Only Cutscene lowers it.
	/// </summary>
	private int pendingPay;
	
	void Start()
	{
		PrepareElements();
	}
	
	void Update() 
	{
		HandleFades();
		
		
		if(GameController.currentMission != null)
		{
			
			// avoid negative pending pay
			if(pendingPay < 0)
				pendingPay = 0;
			
			if(!GameController.isFreeplay)
			{
				amountText.text = "$" + GameController.currentMission.payment;
				contractName.text = GameController.currentMission.contractName.Text;
				playerCashText.text = "$" + (GameController.playerCash - pendingPay);
				bonusCashText.text = "$" + GameController.bonusCash;
				
				// A zero cost shows as "$0" rather than "-$0".
				if(GameController.minusCash == 0)
				{
					costsCashText.text = "$" + "0";
				}
				else
				{
					costsCashText.text = "-$" + GameController.minusCash;
				}
			}
			else
			{
				amountText.text = "-";
				contractName.text = GameController.currentMission.contractName.Text;
				playerCashText.text = "-";
				bonusCashText.text = "-";
				costsCashText.text = "-";
			}
		}
	}
	
	void OnDone()
	{
		if(Application.loadedLevelName == "mission2" && GameController.globalIsDemoVersion && !GameController.isFreeplay)
		{
			GameController.LoadScene("menu");
		}
		
		// mission25 leads to credits in any mode. Otherwise missions go to the map and freeplay
		// returns to its own scene.
		if(Application.loadedLevelName == "mission25")
		{
			GameController.LoadScene("credits");
		}
		else if(!GameController.isFreeplay)
		{
			GameController.LoadScene("map");
		}
		else
		{
			GameController.LoadScene("freeplay");
		}
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		SoundHandler.FadeOutMusic();
	
		pendingPay = GameController.currentMission.payment + GameController.bonusCash;
		
		
		// Started after pendingPay is set, because the countdown loop reads it.
		StartCoroutine("Cutscene");
		
	}
	
	/// <summary>
	/// Reveals amount, bonus and costs at 0.8 s intervals, then waits once more before counting.
	/// </summary>
	IEnumerator Cutscene()
	{
		yield return new WaitForSeconds(0.8f);
		SoundHandler.PlaySound(soundEffect1);
		amountText.animation.Play();
		
		yield return new WaitForSeconds(0.8f);
		SoundHandler.PlaySound(soundEffect1);
		bonusCashText.animation.Play();
		
		yield return new WaitForSeconds(0.8f);
		SoundHandler.PlaySound(soundEffect1);
		costsCashText.animation.Play();
		
		yield return new WaitForSeconds(0.8f);
		
		if(!GameController.isFreeplay)
		{
			while(pendingPay > 0)
			{
				SoundHandler.PlaySound(soundEffectClick);
				yield return new WaitForSeconds(0.01f);
				
				// Integer step of one fiftieth of the total, at least 1. For example, 1230 gives a
				// step of 24 and 52 ticks, ending at -18, which Update clamps to 0.
				pendingPay -= Mathf.Max(1, (GameController.currentMission.payment + GameController.bonusCash) / 50);
			}
		}
	}
}
