// Unity layers used by the game.
public static class Layers
{
    // Rendered by the modal camera of DialogsPool (same as Dialog.LAYER).
    public const int Dialog1 = 8;
}
