/*
 * One searchable feature's text, plus an action to run or a control to reveal.
 */
using System;

public class FeatureEntry
{
    public string name;
    public string description;
    public string keywords;
    public string location;
    public Action invoke;
    public string revealElement;
    public string toolValue;
    public Action revealPrepare;
}
