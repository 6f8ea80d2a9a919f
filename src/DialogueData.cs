/*
 * Inspector data for one conversation. Each dialogueTree entry holds its lines and the index of a
 * responseTree entry to show afterwards, with -1 meaning none.
 */
using System;
using UnityEngine;
using MEC;

public class DialogueData : MonoBehaviour
{
    public bool bubbleArrow; //On or off the Arrow of speaker bubble
    public dialogueData[] dialogueTree;
    public responseData[] responseTree;

    /// <summary>
    /// Serializable so Unity can show and save these structs inside the inspector arrays above.
    /// </summary>
    [Serializable]
    public struct dialogueData
    {
        [TextArea]
        public string[] dialogue;
        [Tooltip("When the dialogue is finished, what player responses should be shown? -1 means no responses.")]
        public int responseTree;

        [Tooltip("When the dialogue is finished, should code be fired? If so, add a GameObject with a script here.")]
        public Action actionToFireAfterDialogue;
    }
    [Serializable]
    public struct responseData {
        public string[] responses;
    }
}
