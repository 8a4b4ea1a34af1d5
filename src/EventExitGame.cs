/*
 * Quits the application when its event fires, after base handling.
 */
using UnityEngine;

public class EventExitGame : ccEventBase
{
    protected override void OnEvent()
    {
        base.OnEvent();
        Application.Quit();
    }
}
