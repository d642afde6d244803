/*
 * Plays a voice clip named after a match level; SUBSTITUTE always plays, other levels only while
 * playNext is set, and any play clears playNext.
 */
using System;
using UnityEngine;

class CM3AudioHandler
{

    private CAudioManager audioManager;
    private static CM3AudioHandler instance = new CM3AudioHandler();

    public static CM3AudioHandler Instance
    {
        get { return instance; }
    }

    private CM3AudioHandler()
    {
        this.audioManager = CAudioManager.Instance;
    }

    public bool playNext;

    public void Play(CM3MatchLevel _level)
    {
        if(_level.Equals(CM3MatchLevel.SUBSTITUTE))
        {
            CAudioManager.Instance.Play("sfx_m3_jeweled_vox_" + _level.name);
            playNext = false;
            return;
        }

        // Other levels stay silent until playNext is set again.
        if (playNext)
        {
            CAudioManager.Instance.Play("sfx_m3_jeweled_vox_" + _level.name);
            playNext = false;
        }
    }

}
