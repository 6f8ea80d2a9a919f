/*
 * Collects reset callbacks that scripts register during a level. ResetLevel resets the sprite
 * squishing, the player's character and the swap permission, runs every callback, then empties the
 * set so each script must register again. A HashSet has no set order, so callbacks must not depend
 * on each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CleanUpLevel : MonoBehaviour
{
    static HashSet<Action> appendedActions = new HashSet<Action>();

    //For use in individual scripts
    public static void AppendAction(Action action)
    {
        // Delegates compare by target and method, so registering the same instance method twice
        // keeps one copy.
        if (!appendedActions.Contains(action))
        {
            appendedActions.Add(action);
        }
    }

    //Master clean up for LevelCleanUp object.
    public static void ResetLevel()
    {
        print("Cleaning up level objects, static class references and appended methods.");

        SpriteSquishing.Reset();
        Player.currentCharacter = 0;
        Player.canSwapCharacter = true;

        foreach (Action action in appendedActions)
        {
            action.Invoke();
        }
        appendedActions.Clear();
    }
}
