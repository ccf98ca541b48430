using System;
using UnityEngine;
using UnityEngine.Video;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Calrorio
{
    /// <summary>
    /// One game the reader can place on a page. It is found by index or by id through Config.
    /// </summary>
    [Serializable]
    public class GamePrefab
    {

        // Prefab of the game.
        public GameObject mPrefab;
        // Prefab version of the game inside an editor.
        public GameObject mEditorPrefab;
        // Optional arbitrary video clip. Used for Video Games only.
        public VideoClip mVideoClip;
        // Unique game ID.
        public string id = "";
        // Lable name of the game.
        public string mName = "";
        // Is this game editable?
        public bool mIsEditable = true;
    }
}
