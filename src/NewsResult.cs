/*
 * Plain data classes for a news response: results holding items with a title and a description.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewsResult
{
    public NewsResultItem results;
}

public class NewsResultItem
{
    public List<NewsResultItemNode> item;
}

public class NewsResultItemNode
{
    public string title;
    public string desc;
}
