/*
 * Shuffles the caps in MagicCaps through a series of random pairwise swaps animated with iTween,
 * then raises ExchangeDone. Each swap lifts any caps lying between the pair, slides the pair
 * across and lowers the lifted caps. It then swaps the two array entries so that index order keeps
 * matching screen order. OpenCap lifts one cap and sends any store hidden under it to its folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagicCapController : MonoBehaviour
{

    public  GameObject[] MagicCaps;
    #region 外部调用
    /// <summary>
    /// 开始操作
    /// </summary>
    /// <param name="difficulty">0/1/2/3 对应 5/7/8/10次</param>
    public void ExchangeBegin(int difficulty)
    {
        // Difficulty sets the seconds per move and the swap count. Any value other than 0 to 3
        // starts nothing, so ExchangeDone is never raised.
        switch (difficulty)
        {
            case 0:
                StartCoroutine(CapsMovementHandle(1.0f, 5));
                break;
            case 1:
                StartCoroutine(CapsMovementHandle(0.8f, 7));
                break;
            case 2:
                StartCoroutine(CapsMovementHandle(0.6f, 8));
                break;
            case 3:
                StartCoroutine(CapsMovementHandle(0.5f, 10));
                break;
        }
   
    }

    /// <summary>
    /// 交换整体处理
    /// </summary>
    /// <returns></returns>
    IEnumerator CapsMovementHandle(float movetime, int changetime)
    {
        int amount = MagicCaps.Length;
        // Swaps run one after another because each waits for the previous coroutine to finish;
        // picking equal ids is allowed and is handled in ExChangeProcess.
        for (int i = 0; i < changetime; i++)
        {
            int cap1id = UnityEngine.Random.Range(0, amount);
            int cap2id = UnityEngine.Random.Range(0, amount);

            yield return ExChangeProcess(cap1id, cap2id, movetime);
        }
        MyEventManager.TriggerEvent("ExchangeDone");
    }

    /// <summary>
    /// 单次交换处理
    /// </summary>
    /// <param name="cap1id"></param>
    /// <param name="cap2id"></param>
    /// <returns></returns>
    IEnumerator ExChangeProcess(int cap1id, int cap2id, float movetime)
    {
        // Equal ids become a real swap: with three caps and both ids 2, cap1id becomes 0, so cap 1
        // lies between them.
        if(cap1id == cap2id)
        {
            cap1id = (cap2id + 1) % MagicCaps.Length;
        }

        if(Mathf.Abs(cap1id - cap2id) == 1)//相邻
        {
            Exchange(cap1id, cap2id, movetime);
            yield return new WaitForSeconds(movetime);
        }
        else
        {
            // These are the caps strictly between the pair, lifted one at a time, so a swap with k
            // caps between lasts (2k + 1) × movetime.
            int dis = Mathf.Abs(cap2id - cap1id) - 1;
            int[] idbetween = new int[dis];

            for(int i = 0; i < idbetween.Length; i++)
            {
                idbetween[i] = Mathf.Min(cap1id, cap2id) + i + 1;
            }

            //上去
            for(int i = 0; i < idbetween.Length; i++)
            {
                GoUp(idbetween[i], movetime);
                yield return new WaitForSeconds(movetime);
            }

            Exchange(cap1id, cap2id, movetime);
            yield return new WaitForSeconds(movetime);

            //下来
            for (int i = 0; i < idbetween.Length; i++)
            {
                GoDown(idbetween[i], movetime);
                yield return new WaitForSeconds(movetime);
            }
        }

        //交换数组中内容
        GameObject tempcap = MagicCaps[cap2id];
        MagicCaps[cap2id] = MagicCaps[cap1id];
        MagicCaps[cap1id] = tempcap;
    }

    /// <summary>
    /// 交换
    /// </summary>
    /// <param name="cap1id"></param>
    /// <param name="cap2id"></param>
    void Exchange(int cap1id, int cap2id,float movetime)
    {
        GameObject cap1 = MagicCaps[cap1id];
        GameObject cap2 = MagicCaps[cap2id];
        // Each cap is sent to the other's current position, so the two trade places over movetime.
        iTween.MoveTo(cap1, cap2.transform.position, movetime);
        iTween.MoveTo(cap2, cap1.transform.position, movetime);
    }

    void GoUp(int capid,float movetime)
    {
        iTween.MoveTo(MagicCaps[capid], iTween.Hash(
            "islocal", true,
            "y", 2,
            "time",movetime
            ));
    }

    void GoDown(int capid, float movetime)
    {
        iTween.MoveTo(MagicCaps[capid], iTween.Hash(
            "islocal", true,
            "y", 0.01760185,
            "time", movetime
            ));
    }

    public void OpenCap(int capid)
    {
        StartCoroutine(OpenCapHandle(capid));
    }

    IEnumerator OpenCapHandle(int capid)
    {
        GameObject cap = MagicCaps[capid];
        GameObject StoreInCapObj = null;

        // Unparenting keeps the store from rising with the cap; it flies to its folder only after
        // the one-second lift ends.
        if (cap.GetComponentInChildren<StoreController>() != null)
        {
            StoreInCapObj = cap.GetComponentInChildren<StoreController>().gameObject;
            StoreInCapObj.transform.parent = null;//解除父物体绑定
        }

        GoUp(capid, 1.0f);

        yield return new WaitForSeconds(1.0f);

        if (StoreInCapObj != null)
        {
            StoreInCapObj.GetComponent<StoreController>().MoveToFolder();
        }
    }
    #endregion
}
