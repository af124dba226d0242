/*
 * Runs the money reward display of a shop order. It counts up from the normal to the campaign
 * amount, then swaps to the campaign front with billing, coins and particles, and credits the
 * player. IncreamentBonusCoin starts the count-up, whose completion callback OnComplete switches
 * the visuals. AddMoneyCounter credits the money once, guarded by m_HasMoneyAlreadyAdded.
 * ResetAnimation returns the visuals to the normal front with every effect stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrderAddMoney : MonoBehaviour
{
	public GameObject m_MoneyFrontNormal;
	public TextMeshHelper m_MoneyCount;
	public GameObject m_MoneyFrontCampaign;
	public TextMeshHelper m_MoneyCountCampaign;

	public GameObject[] m_Coins;
	public GameObject[] m_Billings;
	public GameObject m_Billing;

	public GameObject[] m_BillingParticles;
	public GameObject[] m_OneShotParticles;
	public GameObject m_Spark;

	/// <summary>
	/// Set by the first AddMoneyCounter call; ResetAnimation does not clear it, so crediting again
	/// needs this public field reset from outside.
	/// </summary>
	[HideInInspector] public bool m_HasMoneyAlreadyAdded = false;

	public void IncreamentBonusCoin()
	{
		int money = ShopLineManager.sInstance.GetOrderMoney();
		int campaignMoney = ShopLineManager.sInstance.GetCampaignOrderMoney();

		// The campaign label counts without callbacks; only the normal label's count-up triggers
		// EmitOneShotParticle and OnComplete.
		UIController.sInstance.StartCountUpText(m_MoneyCountCampaign, 10, money, campaignMoney,null,null, 0.0f);
		UIController.sInstance.StartCountUpText(m_MoneyCount, 10, money, campaignMoney,OnComplete, EmitOneShotParticle, 5.0f);
	}

	public void OnComplete()
	{
		// Copies the final count so the campaign front, shown next, displays the same number.
		m_MoneyCountCampaign.text = m_MoneyCount.text;

		m_MoneyFrontNormal.SetActive(false);
		m_MoneyFrontCampaign.SetActive(true);
		m_Billing.SetActive(true);
		
		EL_Singleton<SoundManager>.GetInstance()._Play(SoundManager.SE.CoinUp, false, 0, 0.8f);

		// Particles need this object active here and its parent active inside
		// EnableParticleAnimation.
		if(this.transform.gameObject.activeSelf) {
			EnableParticleAnimation();
		}

		GetComponent<MeshRenderer>().enabled = false;
		PlayCoinVibrate();

	}

	public void PlayBillingRotate()
	{
		m_Billing.GetComponent<Animation>().Play("Billing_rotation");
	}
	
	public void ViewMoneyCounterPos(){
		if (Singleton<DialogManager>.I.ForefrontPanel.name == "DialogShopOrder") {
			Singleton<DialogManager>.I.RepositionMoneyUI(true);
		}
	}

	public void AddMoneyCounter()
	{
		if(m_HasMoneyAlreadyAdded)
			return;

		m_HasMoneyAlreadyAdded = true;

		// Credits the campaign amount when a coin event is enabled for the selected order,
		// otherwise the normal amount.
		int money = !EventController.IsCoinEventEnable(ShopLineManager.sInstance.m_SelectOrderId) ? ShopLineManager.sInstance.GetOrderMoney() : ShopLineManager.sInstance.GetCampaignOrderMoney();
		
		PlayerController.AddDummyMoney(money, true);
		UIController.sInstance.m_CoinIcon.Play("CoinShake");

	}

	public void ResetAnimation()
	{
		m_Billing.GetComponent<Animation>().Stop("Billing_rotation");
		m_Billing.SetActive(false);

		foreach(var coin in m_Coins)
		{
			// Each coin needs an Animation clip named after its GameObject plus _Vibrate, the same
			// name PlayCoinVibrate plays.
			coin.GetComponent<Animation>().Stop(coin.name + "_Vibrate");
		}

		m_MoneyFrontNormal.SetActive(true);
		m_MoneyFrontCampaign.SetActive(false);

		foreach(var billing in m_Billings)
		{
			billing.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		transform.rotation = Quaternion.Euler(Vector3.zero);
		
		GetComponent<MeshRenderer>().enabled = true;

		foreach(var particle in m_BillingParticles)
		{
			var emitter = particle.GetComponent<ParticleEmitter>();
			emitter.emit = false;
		}

		foreach(var particle in m_OneShotParticles)
		{
			var emitter = particle.GetComponent<ParticleEmitter>();
			emitter.emit = false;
		}
			
		// Only the spark is optional; every entry of the particle arrays must carry a
		// ParticleEmitter.
		if(m_Spark != null )
		{
			var particle = m_Spark.GetComponent<ParticleEmitter>();
			particle.emit = false;
		}

	}

	private void EnableParticleAnimation()
	{
		if(!this.transform.parent.gameObject.activeSelf) {
			return;
		}
		
		foreach(var particle in m_BillingParticles)
		{
			var emitter = particle.GetComponent<ParticleEmitter>();
			emitter.emit = true;
			emitter.Emit();
		}

		StartCoroutine(DelayStopParticleAnimation(1.2f, m_BillingParticles));
	}

	IEnumerator DelayStopParticleAnimation(float DelayTime, GameObject[] particles)
	{
		// Sums frame times instead of waiting a fixed period, ending on the first frame where the
		// total reaches DelayTime; turning emit off stops new particles but leaves those already
		// emitted.
		for (float time = 0; time < DelayTime; time += Time.deltaTime)
			yield return null;

		foreach(var particle in particles)
		{
			var emitter = particle.GetComponent<ParticleEmitter>();
			emitter.emit = false;
		}
	}

	private void EmitOneShotParticle()
	{
		if(!this.transform.parent.gameObject.activeSelf) {
			return;
		}
		
		foreach(var particle in m_OneShotParticles)
		{
			var emitter = particle.GetComponent<ParticleEmitter>();
			emitter.emit = true;
			emitter.Emit();
		}

		StartCoroutine(DelayStopParticleAnimation(1.0f, m_OneShotParticles));
	}

	private void PlayCoinVibrate()
	{
		foreach(var coin in m_Coins)
		{
			coin.GetComponent<Animation>().Play(coin.name + "_Vibrate");
		}
	}
}
