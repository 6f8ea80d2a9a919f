/*
 * Holds one static flag that control-mapping screens share while a rebind is pending.
 */
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ControlMapping
{
    public static bool occupied;
}
