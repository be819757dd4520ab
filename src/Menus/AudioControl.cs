/*
 * Create only records the spacing; Load then builds two switches and their labels, works out the
 * control's size and shows the current settings. Each switch handler flips the player's setting,
 * sets the sound manager's mute flag to the opposite of that setting and redraws the switch
 * sprites. UpdateText and HideText work on the labels, so they need Load to have run first.
 */
using System;
using UnityEngine;

// The music and sound switches (options page, exit dialog): each one flips the player's setting and mutes the sound manager.
public class AudioControl : KGUI
{
    private const float DEFAULT_WIDTH = 300f;

    private float _width;
    private KSpriteButton _music;
    private KSpriteButton _sfx;
    private KText _musicText;
    private KText _sfxText;

    // width: distance between the two switches; -1 takes the default.
    public static AudioControl Create(float width)
    {
        AudioControl control = new GameObject("AudioControl").AddComponent<AudioControl>();
        // Any negative width falls back to DEFAULT_WIDTH, while a width of zero is kept and puts
        // both switches on the centre.
        control._width = width < 0 ? DEFAULT_WIDTH : width;
        return control;
    }

    public override void Load()
    {
        _music = CreateSwitch("Music", -_width * 0.5f, (sender, e) =>
        {
            // The setting is flipped first and the mute flag is then set from the new value, so
            // the two never disagree.
            Alpha.Player.RealPlayer.MusicEnabled = !Alpha.Player.RealPlayer.MusicEnabled;
            SoundManager.Instance.MuteMusic = !Alpha.Player.RealPlayer.MusicEnabled;
            UpdateView();
        });
        _sfx = CreateSwitch("Sound", _width * 0.5f, (sender, e) =>
        {
            Alpha.Player.RealPlayer.SfxEnabled = !Alpha.Player.RealPlayer.SfxEnabled;
            SoundManager.Instance.MuteSfx = !Alpha.Player.RealPlayer.SfxEnabled;
            UpdateView();
        });
        _musicText = CreateText(_music);
        _sfxText = CreateText(_sfx);

        // The switches sit at -width/2 and +width/2, so the width is the spacing plus one switch
        // width; the extra 40 in height leaves room for the labels. For example, spacing 300 with
        // a 120×100 switch gives 420×140.
        _size = new Vector2(_width + _music.Size.x, _music.Size.y + 40f);
        UpdateText();
        UpdateView();
        base.Load();
    }

    private KSpriteButton CreateSwitch(string name, float x, EventHandler onPressed)
    {
        KSpriteButton button = new GameObject(name).AddComponent<KSpriteButton>();
        button.transform.parent = transform;
        // Each switch is raised 20 above the centre to make room for its label below, and its z of
        // -0.1 puts it in front of the control.
        button.transform.localPosition = new Vector3(x, 20f, -0.1f);
        button.CollectionPath = "Atlases/MainMenu/MainMenu";
        button.NormalSpritePath = name;
        button.SortingOrder = SortingOrder;
        button.Load();
        button.Layer = Layer;
        button.OnPressed += onPressed;
        return button;
    }

    private KText CreateText(KSpriteButton button)
    {
        KText text = new GameObject("Text").AddComponent<KText>();
        text.transform.parent = transform;
        // Each label is centred under its switch, half a switch height below the centre.
        text.transform.localPosition = new Vector3(button.transform.localPosition.x, -button.Size.y * 0.5f, -0.1f);
        text.FontPath = "Fonts/MyriadPro";
        text.FontSize = 26;
        text.Color = Color.white;
        text.SortingOrder = SortingOrder;
        text.Text = string.Empty;
        text.Load();
        text.Layer = Layer;
        return text;
    }

    // Sprite "<name>" when on, "<name>Off" when off.
    private void UpdateView()
    {
        _music.NormalSpritePath = Alpha.Player.RealPlayer.MusicEnabled ? "Music" : "MusicOff";
        _music.State = _music.State;
        _sfx.NormalSpritePath = Alpha.Player.RealPlayer.SfxEnabled ? "Sound" : "SoundOff";
        _sfx.State = _sfx.State;
    }

    public void UpdateText()
    {
        // The labels are read from the language library, and the method can be called again to
        // refresh them.
        _musicText.Text = LangLibrary.GetText("Settings.Music");
        _sfxText.Text = LangLibrary.GetText("Settings.Sound");
    }

    public void HideText()
    {
        _musicText.gameObject.SetActive(false);
        _sfxText.gameObject.SetActive(false);
        // Hiding the labels also drops the 40 added for them, so the height becomes just that of a
        // switch.
        _size.y = _music.Size.y;
    }
}
