/*
 * Keeps the searchable features in registration order. Register builds an entry, appends it and
 * returns it, so the caller can set later fields such as revealPrepare. Duplicate names are not
 * checked, and each one is simply added again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeatureRegistry : MonoBehaviour
{
    public readonly List<FeatureEntry> entries = new List<FeatureEntry>();

    public FeatureEntry Register(string name, string desc, string keys, string location, Action invoke, string revealElement, string toolValue)
    {
        var e = new FeatureEntry
        {
            name = name, description = desc, keywords = keys, location = location,
            invoke = invoke, revealElement = revealElement, toolValue = toolValue
        };
        entries.Add(e);
        return e;
    }
}
