/*
 * Builds a DOTween sequence that swaps this object's Image sprite through the sprites list at
 * evenly spaced times within the given duration. Each callback advances a shared index that the
 * call resets, so the sequence should play from its start.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a list of sprites frame by frame on the image of this object
/// </summary>
public class ScriptedSpriteAnimation : MonoBehaviour
{
    public List<Sprite> sprites;

    private Image image;
    private int currSpriteIndex;

    public Sequence GetShowSequence(float duration)
    {
        image = GetComponent<Image>();
        currSpriteIndex = 0;

        Sequence sequence = DOTween.Sequence();
        int spriteCount = sprites.Count;
        // With 4 sprites and duration 1, frames change at 0, 0.25, 0.5 and 0.75; an empty list
        // adds no callbacks.
        float frameDuration = duration / spriteCount;

        for (int index = 0; index < spriteCount; index++)
        {
            sequence.InsertCallback(index * frameDuration, () => NextSprite());
        }

        return sequence;
    }

    private void NextSprite()
    {
        image.sprite = sprites[currSpriteIndex];
        currSpriteIndex++;
    }
}
