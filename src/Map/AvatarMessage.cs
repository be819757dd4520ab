/*
 * Builds and times a rival's speech popup. CreatePopup makes the object and lays out a sliced
 * background, a scaled portrait and wrapping text, then leaves it collapsed to zero height.
 * ShowPopup flips it in and runs an action sequence that waits SHOW_TIME seconds before calling
 * HidePopup. HidePopup stops pending actions, flips the popup out, destroys it and only then runs
 * the caller's callback. The parameterless Load throws, so a popup can only come from CreatePopup.
 */
using UnityEngine;

/// <summary>
/// Speech bubble of a rival dictator with his portrait
/// </summary>
public class AvatarMessage : KGUI
{
    /// <summary>
    /// Fixed bubble width. The text wraps 140 units narrower than this to leave room for the
    /// portrait on the left.
    /// </summary>
    private const float WIDTH = 560.0f;
    /// <summary>
    /// Seconds the popup stays fully shown before it hides itself.
    /// </summary>
    private const float SHOW_TIME = 4.0f;

    private KSlicedSprite _back;
    private Avatar _avatar;
    private KText _text;

    /// <summary>
    /// Create a hidden message; <see cref="ShowPopup"/> shows it
    /// </summary>
    public static AvatarMessage CreatePopup(string text, Color textColor, Color backColor, int[] avatarParts)
    {
        AvatarMessage message = new GameObject("AvatarMessage").AddComponent<AvatarMessage>();
        message.Load(text, textColor, backColor, avatarParts);
        return message;
    }

    public override void Load()
    {
        // Every part of the popup needs text, colours and avatar parts, so only the private
        // overload reached through CreatePopup can build it.
        throw new System.NotSupportedException("Loading AvatarMessage without parameters doesn't supported!");
    }

    void Load(string text, Color textColor, Color backColor, int[] avatarParts)
    {
        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        _back.Color = backColor;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        _avatar = new GameObject("Avatar").AddComponent<Avatar>();
        _avatar.transform.parent = transform;
        // avatarParts needs at least four entries; a shorter array throws here.
        _avatar.Load(avatarParts[0], avatarParts[1], avatarParts[2], avatarParts[3]);
        _avatar.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);

        _text = new GameObject("Text").AddComponent<KText>();
        _text.transform.parent = transform;
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 26;
        _text.Color = textColor;
        _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _text.MaxWidth = WIDTH - 140;
        _text.Text = text;
        _text.Load();

        // Height follows the wrapped text plus 40 of padding but never drops below 120. For
        // example, text 50 high gives 120 and text 100 high gives 140.
        _size = new Vector2(WIDTH, Mathf.Max(120, _text.Size.y + 40));
        _back.Size = _size;
        // Both children are offset from the left edge: with WIDTH 560 the portrait sits at x -220
        // and the text at -160. The falling z keeps the text over the portrait and the portrait
        // over the background.
        _avatar.transform.localPosition = new Vector3(-_size.x * 0.5f + 60, 0, -0.1f);
        _text.transform.localPosition = new Vector3(-_size.x * 0.5f + 120, 0, -0.2f);

        // Collapsed to zero height so nothing shows before ShowPopup animates it in.
        transform.localScale = new Vector3(1, 0, 1);
        base.Load();
    }

    /// <summary>
    /// Show the message for a while, then hide it
    /// </summary>
    public void ShowPopup(System.Action onFinished)
    {
        Animations.HorizontalFlipIn(this, 0, () =>
            RunAction(new Alpha.ActionSequence(new Alpha.ActionDelay(SHOW_TIME), new Alpha.ActionCallFunc(t => HidePopup(onFinished)))));
    }

    /// <summary>
    /// Hide the message and destroy it
    /// </summary>
    public void HidePopup(System.Action onHidden)
    {
        // Stops the pending delay sequence, so an early HidePopup call keeps the timed one from
        // running HidePopup a second time.
        StopAllActions();
        Animations.HorizontalFlipOut(this, 0, () =>
        {
            // The callback runs after Destroy is requested, so it must not rely on this popup.
            Destroy(gameObject);
            if (onHidden != null)
                onHidden();
        });
    }
}
