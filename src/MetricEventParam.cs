/*
 * Name and value pair for metric events; the params constructor nests children in a Hashtable
 * keyed by name, where a repeated child name keeps the last value.
 */
using UnityEngine;
using System.Collections;

public struct MetricEventParam
{
    public string name;

    public object value;

    public MetricEventParam(string name, object value)
    {
        this.name = name;
        this.value = value;
    }

    public MetricEventParam(string name, params MetricEventParam[] childrens)
    {
        this.name = name;
        Hashtable childList = new Hashtable(childrens.Length);
        foreach (var child in childrens)
        {
            childList[child.name] = child.value;
        }
        value = childList;
    }
}
