/*
 * Pairs a string key with a sprite, serializable for Inspector editing.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct EmojiSprites
{
    public string key;
    public Sprite sprite;
}
