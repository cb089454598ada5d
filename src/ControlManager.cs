/*
 * Singleton controller whose constructor and Init override do nothing.
 */
using UnityEngine;
using Engine;
using JsonFx.Json;
using Util;

public class ControlManager : Util.Singleton<ControlManager>
{
    public ControlManager()
    { }

    protected override void Init()
    {
    }
}
