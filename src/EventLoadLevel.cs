using UnityEngine;

public class EventLoadLevel : ccEventBase
{
    public int levelIndex;

    protected override void OnEvent()
    {
        base.OnEvent();
        Application.LoadLevel(levelIndex);
    }
}
