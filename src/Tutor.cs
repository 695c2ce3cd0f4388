/*
 * Shows a gesture hint until the player has made each of the four move commands and used touch
 * input three times. Progress lives in PlayerPrefs: each finished direction key is set to -1, and
 * "tutor_move" or "tutor_touch" marks a whole part done. Check skips everything when both parts
 * are done; otherwise it spawns the "Gesture" prefab under RootTutor and runs CheckProcess every
 * frame on the parent's WandControl, which supplies the last command, the touch count and the
 * control mode.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class Tutor
{
    static Animator _Anim = null;
    static bool no_tutor_touch = false;
    static bool no_tutor_move = false;
    static List<int> tutor_move = null;
    /// <summary>
    /// Indices 0 to 3 are up, down, left and right, matching the values compared with
    /// ctrl.last_cmd_use.
    /// </summary>
    static List<string> map_move = new List<string>() { "tutor_move_up", "tutor_move_down", "tutor_move_left", "tutor_move_right" };

    static float _CurTime = 0.5f;
    static float _MaxTime = 2f;

    static bool _CurControlMode = false;


    /// <summary>
    /// Clears only move progress; the touch flag stays.
    /// </summary>
    public static void ResetTutorMove()
    {
        PlayerPrefs.DeleteKey("tutor_move");

        for ( int i = 0; i < map_move.Count; ++i )
        {
            PlayerPrefs.DeleteKey(map_move[i]);
        }
    }


    public static void Check()
    {
        no_tutor_touch = PlayerPrefs.HasKey("tutor_touch");
        no_tutor_move = PlayerPrefs.HasKey("tutor_move");

        if ( no_tutor_touch && no_tutor_move )
        {
            return;
        }

        // Added in the order left, right, up, down; the hint always shows tutor_move[0], so that
        // order sets which direction is taught next.
        tutor_move = new List<int>();

        if ( PlayerPrefs.GetInt(map_move[2], 0) != -1 )
        {
            tutor_move.Add(2);
        }

        if ( PlayerPrefs.GetInt(map_move[3], 0) != -1 )
        {
            tutor_move.Add(3);
        }

        if ( PlayerPrefs.GetInt(map_move[0], 0) != -1 )
        {
            tutor_move.Add(0);
        }

        if ( PlayerPrefs.GetInt(map_move[1], 0) != -1 )
        {
            tutor_move.Add(1);
        }

        GameObject obj = (GameObject.Instantiate(Resources.Load("Gesture")) as GameObject);
        obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        obj.name = "Tutor";

        GameObject root_tutor = GameObject.Find("RootTutor");
        obj.transform.SetParent(root_tutor.transform, false);

        _Anim = obj.GetComponent<Animator>();

        WandControl ctrl = root_tutor.transform.parent.GetComponent<WandControl>();
        ctrl.StartCoroutine(CheckProcess(ctrl));
    }


    static System.Collections.IEnumerator CheckProcess( WandControl ctrl )
    {
        while ( true )
        {
            if ( no_tutor_move == false )
            {
                // Iterates backwards so RemoveAt does not skip the following entry.
                for ( int i = tutor_move.Count - 1; i >= 0; --i )
                {
                    if ( ctrl.last_cmd_use == tutor_move[i] )
                    {
                        PlayerPrefs.SetInt(map_move[tutor_move[i]], -1);
                        tutor_move.RemoveAt(i);
                    }
                }

                if ( tutor_move.Count <= 0 )
                {
                    PlayerPrefs.SetInt("tutor_move", 1);
                    no_tutor_move = true;
                }
            }

            if ( no_tutor_touch == false && ctrl._TouchUseCount >= 3 )
            {
                PlayerPrefs.SetInt("tutor_touch", 1);
                no_tutor_touch = true;
            }

            // Refreshes the hint every 2 s, the first after 0.5 s: move mode shows the next
            // untried direction, touch mode shows animation 4.
            _CurTime -= Time.deltaTime;
            if ( _CurTime <= 0 )
            {
                _CurTime = _MaxTime;

                _CurControlMode = ctrl.GetMoveControlMode();
                if ( _CurControlMode == true )
                {
                    if ( no_tutor_move == false )
                    {
                        _Anim.SetInteger("Move", tutor_move[0]);
                    }
                }
                else if ( no_tutor_touch == false )
                {
                    _Anim.SetInteger("Move", 4);
                }
            }

            // On a control-mode switch the animation restarts and the hint refreshes 0.5 s later.
            if ( _CurControlMode != ctrl.GetMoveControlMode() )
            {
                _CurControlMode = ctrl.GetMoveControlMode();
                _CurTime = 0.5f;
                _Anim.Play(0);
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
