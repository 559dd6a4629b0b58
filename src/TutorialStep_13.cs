/*
 * Step window without its own trigger, using only inherited step behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_13 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
    }
}
