using UnityEngine;

// A root control of the Gameplay scene (map, audience, army hall...) whose state is kept in the saved session.
public interface IGameState
{
    void SaveState(GameSession session);

    void LoadState(GameSession session);

    // KGUI controls close with their own animation; other components are simply removed.
    void Close(System.Action callBack)
    {
        if (this is Component component)
        {
            Object.Destroy(component.gameObject);
        }
        if (callBack != null)
        {
            callBack();
        }
    }
}
