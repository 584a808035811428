/*
 * Shows the player's coin total on a UI text and animates changes to it. Start and RefreshCoinInfo
 * read the count from CCoinManager and pass it to SetCoin, which writes it with thousands
 * separators; the animated path pulses the view and the coin image, and a coroutine writes the
 * text partway through by calling SetCoin again without animation. ActionEarnCoin spawns coin
 * sprites that burst outward, fly back to this view and are destroyed.
 */
using UnityEngine;
using System.Collections;

public class CCoinView : MonoBehaviour
{
	public GameObject m_uiTextCoin = null;
	public GameObject m_objCoinImage = null;

	// Use this for initialization
	void Start()
	{
		RefreshCoinInfo();
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void RefreshCoinInfo(bool bAnimated = false,float fDelay = 0f)
	{
		int nCoin = CCoinManager.Instance.GetCoin();
		SetCoin(nCoin,bAnimated,fDelay);
	}

	public void SetCoin(int nCoin, bool bAnimated = false, float fDelay = 0f)
	{
		if (bAnimated)
		{
			int nAnimationCount = 5;
			float fTotalAnimationTime = 1f;
			float fFrom = 1.3f;
			float fTo = 1f;
			// Five steps over one second, so each step lasts 0.2s.
			float fAnimationTime = fTotalAnimationTime / nAnimationCount;
			bool bAnimationToggle = true;

			LeanTween.scale(gameObject, new Vector3(1.1f,1.1f,1f),0.1f).setDelay(fDelay);
			LeanTween.scale(gameObject, new Vector3(1f,1f,1f),0.1f).setDelay( fDelay + 0.3f );

			// Text changes 0.2s in, while the view is still enlarged by the pulse above.
			StartCoroutine(DelaySetCoin(nCoin,fDelay + 0.2f));

			for (int nAnimationCnt = 0; nAnimationCnt < nAnimationCount; nAnimationCnt++)
			{
				// Amplitude shrinks linearly: 0.06 × (5 − step), giving targets 1.3, 0.76, 1.18,
				// 0.88 and 1.06, a damped wobble.
				float fScaleAnimDiff = ((fFrom - fTo) / nAnimationCount) * (nAnimationCount - nAnimationCnt);
				float fScaleAnimTo = fTo;
				if (bAnimationToggle)
				{
					fScaleAnimTo += fScaleAnimDiff;
				}
				else
				{
					fScaleAnimTo -= fScaleAnimDiff;
				}

				iTween.ScaleTo(m_objCoinImage, iTween.Hash(
					"scale", new Vector3(fScaleAnimTo, fScaleAnimTo, 1f),
					"delay",fDelay,
					"time", fAnimationTime));

				// Each step starts when the previous one ends; after the loop fDelay is one second
				// later.
				fDelay = fDelay + fAnimationTime;
				bAnimationToggle = !bAnimationToggle;
			}

			iTween.ScaleTo(m_objCoinImage, iTween.Hash(
				"scale", new Vector3(fTo, fTo, 1f),
				"delay", fDelay,
				"time", fAnimationTime));
		}
		else
		{
			m_uiTextCoin.GetComponent<CLayerText>().SetText(string.Format("{0:N0}",nCoin));
		}
	}

	IEnumerator DelaySetCoin(int nCoin,float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		SetCoin(nCoin);
	}

	public void ActionEarnCoin(Vector3 vecStartPos, int nEarnCoin)
	{
		// Every pass removes at least 10, so a leftover below 10 still gets one last sprite and
		// ends below zero.
		while (nEarnCoin > 0)
		{
			GameObject prefabCoinImage = Resources.Load("Prefabs/CoinImage") as GameObject;
			GameObject objCoinImage = GameObject.Instantiate(prefabCoinImage) as GameObject;

			Vector3 vecTargetPos;
			float fScale = 1f;

			// Larger tiers are tried first, each with a 30% chance.
			if (nEarnCoin >= 500 &&
				Random.Range(0, 100) < 30)
			{
				nEarnCoin -= 100;
				fScale = 2f;
			}
			else if (nEarnCoin >= 200 &&
				Random.Range(0, 100) < 30)
			{
				nEarnCoin -= 50;
				fScale = 1.7f;
			}
			else if (nEarnCoin >= 100 &&
				Random.Range(0, 100) < 30)
			{
				nEarnCoin -= 20;
				fScale = 1.4f;
			}
			else
			{
				nEarnCoin -= 10;
				fScale = 1.2f;
			}

			// Sharing this view's parent puts the local positions used below in the same space.
			objCoinImage.transform.SetParent(gameObject.transform.parent);
			objCoinImage.transform.localPosition = vecStartPos;
			objCoinImage.transform.localScale = new Vector3(fScale, fScale, 1f);
			objCoinImage.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(-90, 90)));
			objCoinImage.SetActive(true);

			vecTargetPos = new Vector3(
				Random.Range(-Screen.width * 0.4f, Screen.width * 0.4f),
				Random.Range(-Screen.height * 0.4f, Screen.height * 0.4f),
				0f);

			LeanTween.moveLocal(objCoinImage, vecTargetPos, Random.Range(0.4f, 0.6f)).setEase(LeanTweenType.easeOutQuad);

			float fRandomDelay = Random.Range(1f, 2f);

			// Starts after the 1–2s delay, once the 0.4–0.6s burst has finished.
			LTDescr leanTween = LeanTween.moveLocal(objCoinImage, gameObject.transform.localPosition, 0.5f);
			leanTween.setEase(LeanTweenType.easeOutQuad);
			leanTween.setDelay(fRandomDelay);

			leanTween = LeanTween.scale(objCoinImage, new Vector3(fScale * 0.5f,fScale * 0.5f,1f), 0.5f);
			leanTween.setEase(LeanTweenType.easeOutQuad);
			leanTween.setDelay(fRandomDelay);

			// Destroyed as the half-second return move ends.
			GameObject.Destroy(objCoinImage, fRandomDelay + 0.5f);
		}
	}
}
