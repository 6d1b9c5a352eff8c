/*
 * Calls the action on the first T component of the target, then recursively on every descendant's,
 * depth-first.
 */
using UnityEngine;
using System;

public static class ForEachRecursive
{
    public static void Run<T>(Transform target, Action<T> action) where T: Behaviour
    {
        var comp = target.GetComponent<T>();

        if (null != comp)
        {
            action(comp);
        }

        foreach (Transform child in target)
        {
            Run<T>(child, action);
        }
    }
}
