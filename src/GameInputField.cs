/*
 * Subclasses InputField only to expose its protected touch keyboard to callers in the same
 * assembly.
 */
using System;
using Array = System.Array;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TouchScreenKeyboard = UnityEngine.TouchScreenKeyboard;

public class GameInputField : InputField
{
    internal TouchScreenKeyboard GetKeyboard()
    {
        return m_Keyboard;
    }
}
