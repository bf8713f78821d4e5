/*
 * Spawns a random batch of coin prefabs at one point and splits a shared value among them. Integer
 * Random.Range excludes its upper bound, so 3 to 10 coins appear, each worth m_fCoinValue divided
 * by that count, and only the first plays the sound. Scale grows with the total value: 100 over 4
 * coins gives 25 each at 1.1 times size.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinDrop
{
	public void DropCoin(Vector3 vPos)
	{
		m_listCoin = new List<GameObject>();

		GameObject prefItemCitem = (GameObject)Resources.Load ("UI/coinDrop/coinDrop");
		m_nNumCoin = Random.Range(3, 11);

		for (int i = 0; i < m_nNumCoin; i++) {
			m_listCoin.Add (GameObject.Instantiate (prefItemCitem));
			m_listCoin [i].tag = "coin_drop";
			m_listCoin [i].GetComponent<CoinDropItem> ().SetPos (vPos);
			if (i == 0) {
				m_listCoin [i].GetComponent<CoinDropItem> ().m_bPlaySound = true;
			}

			m_listCoin[i].GetComponent<CoinDropItem>().m_fCoinValue = m_fCoinValue/m_nNumCoin;
			Vector3 vScale = m_listCoin[i].transform.localScale;
			if (m_fCoinValue >= 10000) {
				vScale *= 1.5f;
			} else if(m_fCoinValue >= 1000) {
				vScale *= 1.3f;
			} else if (m_fCoinValue >= 100) {
				vScale *= 1.1f;
			}
			m_listCoin[i].transform.localScale = vScale;
		}
	}

	public static int m_nNumCoin = 10;
	public static float m_fCoinValue = 10;

	List<GameObject> m_listCoin;
}
