using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character Data. Stores all the data about a character:
/// Current Progresss, time, total time and its 
/// order.
/// </summary>
public struct CharacterData
{
    private float progress;
    private float startingTime;
    private float totalAnimationTime;
    private int order;

    public CharacterData(float startTime, float targetAnimationTime, int targetOrder)
    {
        this.progress = 0.0f;
        this.startingTime = startTime;
        // This reduces to targetAnimationTime, so the field holds a duration, not an end time.
        this.totalAnimationTime = this.startingTime + targetAnimationTime - startTime;
        this.order = targetOrder;
    }

    /// <summary>
    /// Progress property
    /// </summary>
    public float Progress
    {
        get { return this.progress; }
    }

    /// <summary>
    /// Order property
    /// </summary>
    public int Order
    {
        get { return this.order; }
    }

    /// <summary>
    /// Updates the time of the character.
    /// </summary>
    /// <param name="time"></param>
    public void UpdateTime(float time)
    {
        if (time < this.startingTime)
        {
            return;
        }
        // Progress is not clamped: start 2, duration 0.5, time 3 gives 2. Before startingTime it
        // keeps its last value, which is 0 at first.
        progress = (time - this.startingTime) / this.totalAnimationTime;
    }

}
