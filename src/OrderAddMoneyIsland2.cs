/*
 * Plays the same billing, coin and particle effects as OrderAddMoney but credits cat coins for the
 * last set order. Its public methods each run one step: billing rotation, coin vibration,
 * particles or the coin sound. They leave the order of the steps to the caller. AddNyanCoinCounter
 * credits once and reports whether it did. ResetAnimation shrinks the object to zero scale and
 * stops every effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrderAddMoneyIsland2 : MonoBehaviour
{
	[SerializeField] public GameObject[] m_Coins;
	[SerializeField] public GameObject[] m_Billings;
	public GameObject m_Billing;

	[SerializeField] public GameObject[] m_BillingParticles;
	[SerializeField] public GameObject[] m_OneShotParticles;
	[SerializeField] public GameObject m_Spark;

	/// <summary>
	/// Not cleared by ResetAnimation; once true, AddNyanCoinCounter returns false without
	/// crediting.
	/// </summary>
	public bool m_AlreadyAddMoneyFlag = false;

	void ViewMoneyCounterPos()
	{
		if (Singleton<DialogManager>.I.ForefrontPanel.name == "DialogShopOrderIsland2") {
			Singleton<DialogManager>.I.RepositionMoneyUI(true);
		}
	}

	public void ResetMoneyCounterPos()
	{

	}

	public bool AddNyanCoinCounter()
	{
		if(m_AlreadyAddMoneyFlag)
			return false;
		
		m_AlreadyAddMoneyFlag = true;

		OrderShopModel.CustomerData order = ShopOrderIsland2Dialog.sInstance.m_LastSetOrderCat;

		// The bonus is the order's multiplier times its coin count, rounded up: 10 coins at 0.25
		// gives ceil(2.5) = 3, so 13 are credited.
		int magnification = Mathf.CeilToInt(FacilityEnhanceUtil.GetIsland2OrderMagnification(order.OrderId) * order.NyanCoinCount);

		PlayerController.AddDisplayCatCoin(order.NyanCoinCount + magnification, true);
		UIController.sInstance.m_CatCoinIcon.Play("CoinShake");

		return true;
	}

	public void ResetAnimation()
	{
		// Zero x and y scale hides the reward until something scales it back up; z stays 1.
		this.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);


		m_Billing.GetComponent<Animation>().Stop("Billing_rotation");
		m_Billing.SetActive(false);

		foreach(var coin in m_Coins)
		{
			coin.GetComponent<Animation>().Stop(coin.name + "_Vibrate");
		}

		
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

		if(m_Spark != null )
		{
			var particle = m_Spark.GetComponent<ParticleEmitter>();
			particle.emit = false;
		}
	}

	public void EnableParticleAnimation()
	{
		// Returns when the parent is inactive, so neither emission nor the stop coroutine starts.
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

	public IEnumerator DelayStopParticleAnimation(float DelayTime, GameObject[] particles)
	{
		// Counts summed frame times up to DelayTime, then turns emit off on every given emitter;
		// particles already out remain.
		for (float time = 0; time < DelayTime; time += Time.deltaTime)
			yield return null;

		foreach(var particle in particles)
		{
			var emitter = particle.GetComponent<ParticleEmitter>();
			emitter.emit = false;
		}
	}

	public void EmitOneShotParticle()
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

	public void PlayBillingRotate()
	{
		m_Billing.GetComponent<Animation>().Play("Billing_rotation");
	}

	public void PlayCoinVibrate()
	{
		foreach(var coin in m_Coins)
		{
			// Each coin needs an Animation clip named after its GameObject plus _Vibrate, the name
			// ResetAnimation stops.
			coin.GetComponent<Animation>().Play(coin.name + "_Vibrate");
		}
	}

	public void PlaySE()
	{
		EL_Singleton<SoundManager>.GetInstance()._Play(SoundManager.SE.CoinUp, false, 0, 0.8f);
	}
	
}
