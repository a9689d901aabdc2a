/*
 * Drives a music-box prop. PlayAnimeHandle takes a string key and either plays one of three
 * Animator clips or starts a coroutine that swings the needle back and forth about a pivot.
 * LevelController_24 sends these keys as iTween oncomplete callbacks after each rotation of the
 * prop, and later calls StopMovingNeedle. The needle keeps swinging only while IsMovingNeedle
 * stays true, and a tick sound plays each time it enters the centre band.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class JiePaiQiController : MonoBehaviour
{
    Animator anime;

    public GameObject Rotatepivot;
    public GameObject Needle;
    bool IsMovingNeedle;
    // Start is called before the first frame update
    void Start()
    {
        anime = GetComponent<Animator>();        
    }


    public void  PlayAnimeHandle(string key)
    {
        switch (key)
        {
            case "OpenCase":
                anime.Play("MusicBox_OpenCover");
                break;
            case "FaTiao":
                anime.Play("MusicBox_SpringRotate");
                break;
            case "ZuZhiFa":
                anime.Play("MusicBox_TakeOffLock");
                break;
            case "Move":
                PointerMoveHandle();
                break;
        }
    }

    public void StopMovingNeedle()
    {
        IsMovingNeedle = false;
    }

    /// <summary>
    /// Pos tracks the needle's angle in degrees from where it started, and each frame the needle
    /// turns by the same step about the pivot's local Z axis. Speed drops from MaxSpeed at the
    /// centre but never below MinSpeed: at Pos 0 it is 45/45*90 = 90 deg/s, at |Pos| 15 it is
    /// 30/45*90 = 60, and further out it stays clamped at 60.
    /// </summary>
    IEnumerator PointerMoveCoroutine()
    {
        bool IsMovingLeft = true;
        float MaxSpeed = 90;
        float MinSpeed = 60;

        float Pos = 0;
        float MaxPos = 45;
        bool IsInSEArea = false;
        bool IsInSEAreaLast = false;


        while (IsMovingNeedle)
        {
            if (IsMovingLeft)
            {
                float speed = (MaxPos - Mathf.Abs(Pos)) / MaxPos * MaxSpeed;
                if (speed < MinSpeed)
                {
                    speed = MinSpeed;
                }
                float MoveDegree = speed * Time.deltaTime;
                Pos -= MoveDegree;
                // Direction flips only after Pos has passed the limit, so a swing can go past 45
                // by up to one frame's step.
                if (Pos < - MaxPos)
                {
                    IsMovingLeft = false;
                }

                Needle.transform.RotateAround(Rotatepivot.transform.position, Rotatepivot.transform.TransformDirection(0, 0, 1), -MoveDegree);
                yield return new WaitForEndOfFrame();
            }
            else
            {
                float speed = (MaxPos - Mathf.Abs(Pos)) / MaxPos * MaxSpeed;
                if (speed < MinSpeed)
                {
                    speed = MinSpeed;
                }

                float MoveDegree = speed * Time.deltaTime;
                Pos += MoveDegree;
                if (Pos > MaxPos)
                {
                    IsMovingLeft = true;
                }
                Needle.transform.RotateAround(Rotatepivot.transform.position, Rotatepivot.transform.TransformDirection(0, 0, 1), MoveDegree);
                yield return new WaitForEndOfFrame();
            }

            if (Mathf.Abs(Pos) < 2)
            {
                IsInSEArea = true;
            }
            else
            {
                IsInSEArea = false;
            }
            // Comparing with the previous frame's state gives one tick per pass through |Pos| < 2,
            // not one per frame inside it.
            if (IsInSEArea && IsInSEAreaLast == false)
            {
                MySEController._instance.PlaySE(MySEController.AudioKey.Level24_JiePaiQi);
            }

            IsInSEAreaLast = IsInSEArea;
        }
    }



    /// <summary>
    /// The Animator is switched off before the needle is turned by hand, and nothing here turns it
    /// back on.
    /// </summary>
    void PointerMoveHandle()
    {
        anime.enabled = false;
        IsMovingNeedle = true;
        StartCoroutine(PointerMoveCoroutine());
    }


    public void PlaySpringSE()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level24_FaTiao);
    }

}
