/*
 * A single static flag, false by default, readable and writable from anywhere.
 */
using UnityEngine;
public class EventModeGlobalVars
{
    public static bool isLevelEventMode = false;
}
