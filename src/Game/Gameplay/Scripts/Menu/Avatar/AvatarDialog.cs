/*
 * Edits the player's avatar: Load copies the saved skin color and the top, center and bottom part
 * indexes into fields, the controls change those fields, and only the Save handler writes them
 * back to the player, so closing discards edits. The carousel holds the sprites of one part at a
 * time, the active one, while the chosen sprite of each other part stays still on the face.
 * SwitchPartTo moves parts in and out of the carousel through DeactivatePart and ActivatePart. The
 * carousel's SelectedChanged handler stores the new index in the field of the active part. Every
 * other method needs the sprites and arrays that Load builds.
 */
using System;
using Alpha;
using UnityEngine;
public class AvatarDialog : BaseAnimationDialog
{
    private KSlicedSprite _back;

    private KText _title;

    private KSprite _faceBack;
    private KSprite _face;
    private CarrouselMenu _items;
    private KSprite _rightArrow;
    private KSprite _leftArrow;
    private KSpriteButton _topButton;
    private KSpriteButton _centerButton;
    private KSpriteButton _bottomButton;
    private KSpriteButton[] _skinColorButtons;
    private KSprite _skinSelector;
    private DialogButton _randomAvatarButton;
    private DialogButton _saveButton;
    private KSpriteButton _closeButton;

    private KSprite[] _topElements;
    private KSprite[] _centerElements;
    private KSprite[] _bottomElements;

    /// <summary>
    /// Names the part the carousel edits; _activePart decides which field SelectedChanged writes
    /// and which sprite arrays SwitchPartTo and SetRandom swap.
    /// </summary>
    private enum Part
    {
        Top,Center,Bottom
    }

    private Part _activePart;

    /// <summary>
    /// _skinColor indexes Palette.SkinColors, and _top, _center and _bottom index the matching
    /// element arrays; all four are working copies that reach the player only in the Save handler.
    /// </summary>
    private int _skinColor;

    private int _top;
    private int _center;
    private int _bottom;

    /// <summary>
    /// Builds the dialog at once; onClose is added to OnCloseHandler, so it also receives the
    /// result sent by Save or Close.
    /// </summary>
    public static AvatarDialog Show(DialogHandler onClose=null)
    {
        AvatarDialog avatarDialog = new GameObject("AvatarDialog").AddComponent<AvatarDialog>();
        avatarDialog.Load();
        if (onClose != null) avatarDialog.OnCloseHandler += onClose;
        return avatarDialog;
    }

    public override void Load()
    {
        // Start from the saved avatar so the dialog opens on the player's current look.
        _skinColor = Alpha.Player.RealPlayer.AvatarSkinColor;
        _top = Alpha.Player.RealPlayer.AvatarTop;
        _center = Alpha.Player.RealPlayer.AvatarCenter;
        _bottom = Alpha.Player.RealPlayer.AvatarBottom;

        _activePart = Part.Top;

        // Top sprites get no parent here because AddChilds below hands them to the carousel, and
        // Top is the starting active part.
        _topElements = new KSprite[AvatarParts.Top.Length];
        for (int i = 0; i < AvatarParts.Top.Length; i++)
        {
            _topElements[i] = new GameObject(AvatarParts.Top[i]).AddComponent<KSprite>();
            _topElements[i].Layer = Layers.Dialog1;
            _topElements[i].Load("Atlases/Gameplay/Gameplay", AvatarParts.Top[i]);
        }

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.Layer = Layers.Dialog1;
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0,0,-0.1f);
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        // The panel is 95% of the screen width and 900 units tall; later placements derive from
        // this size, e.g. the title sits at 900 * 0.5 - 60 = 390 above center.
        _back.Size = new Vector2(Help.ScreenSize.x*0.95f, 900);

        _title = new GameObject("Title").AddComponent<KText>();
        _title.Layer = Layers.Dialog1;
        _title.transform.parent = _back.transform;
        _title.transform.localPosition = new Vector3(0, _back.Size.y * 0.5f - 60, -4);
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Palette.AlmostBlack;
        _title.Text = LangLibrary.GetText("Avatar.Title");
        _title.Load();

        _items = new GameObject("Menu").AddComponent<CarrouselMenu>();
        _items.transform.parent = _back.transform;
        _items.Layer = Layers.Dialog1;
        _items.transform.localPosition = new Vector3(0, 220, -1f);
        _items.ColliderSize = new Vector2(Help.TargetScreenSize.x, 200);
        _items.DistanceStep = 180;
        _items.ScaleStep = 0.2f;
        _items.ScaleToAlpha = 1;
        _items.DeadZone = 8;
        // Depth for carousel children; -0.2 is the top part's layer on the face, and SwitchPartTo
        // sets -0.3 or -0.1 for the center or bottom part.
        _items.ChildsZMargin = -0.2f;
        // Whatever part is active, the carousel's new index goes into that part's field; this is
        // how a swipe changes _top, _center or _bottom.
        _items.SelectedChanged += delegate(KGUI selected, int idx)
        {
            switch (_activePart)
            {
                case Part.Top:
                    _top = idx;
                    break;
                case Part.Center:
                    _center = idx;
                    break;
                case Part.Bottom:
                    _bottom = idx;
                    break;
            }
        };

        _items.AddChilds(_topElements);

        _items.SetSelection(_top);

        // Two mask copies flank the carousel, each treated as 1000 units wide through its x scale.
        // The right one sits at x = (panel width + 1000) / 2 - 16, so its inner edge is 16 units
        // inside the panel's right edge: a 950-wide panel gives x = 959 and an inner edge at 459,
        // against the panel edge at 475.
        GameObject mask = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Mask"));
        mask.layer = Layers.Dialog1;
        mask.transform.parent = _items.transform.parent;
        mask.transform.localScale = new Vector3(1000, 300, 0.8f);
        mask.transform.localPosition = _items.transform.localPosition+new Vector3((_back.Size.x + mask.transform.localScale.x) * 0.5f - 16,0,0);

        // Mirror of the right mask about the panel's vertical center line.
        GameObject leftMask = GameObject.Instantiate(mask);
        leftMask.transform.parent = mask.transform.parent;
        leftMask.transform.localPosition = new Vector3(-mask.transform.localPosition.x, mask.transform.localPosition.y, mask.transform.localPosition.z);

        // Arrows and the face back are children of the carousel, so they move with it; the arrows
        // sit at x = ±260 with z 0.9, unlike the negative z margins of the items.
        _rightArrow = new GameObject("RightArrow").AddComponent<KSprite>();
        _rightArrow.transform.parent = _items.transform;
        _rightArrow.transform.localPosition = new Vector3(260, 0, 0.9f);
        _rightArrow.Layer = Layers.Dialog1;
        _rightArrow.Load("Atlases/Dialogs/Dialogs","Arrow");

        _leftArrow = new GameObject("LeftArrow").AddComponent<KSprite>();
        _leftArrow.transform.parent = _items.transform;
        _leftArrow.transform.localPosition = new Vector3(-260, 0, 0.9f);
        _leftArrow.Layer = Layers.Dialog1;
        _leftArrow.Load("Atlases/Dialogs/Dialogs", "Arrow");
        _leftArrow.Sprite.FlipX = true;

        _faceBack = new GameObject("FaceBack").AddComponent<KSprite>();
        _faceBack.transform.parent = _items.transform;
        _faceBack.transform.localPosition = new Vector3(0,0,0.1f);
        _faceBack.Layer = Layers.Dialog1;
        _faceBack.Load("Atlases/Dialogs/Dialogs", "AvatarBack");

        // Parts outside the carousel hang off this face sprite; it starts on the first skin color
        // until the SwitchSkinTo call at the end of Load applies the saved one.
        _face = new GameObject("Face").AddComponent<KSprite>();
        _face.transform.parent = _faceBack.transform;
        _face.transform.localPosition = new Vector3(0,0,-0.1f);
        _face.Layer = Layers.Dialog1;
        _face.Load("Atlases/Gameplay/Gameplay", "Face");
        _face.Color = Palette.SkinColors[0];

        // Center and bottom sprites sit on the face at fixed depths of -0.3 and -0.1, the same
        // values SwitchPartTo and SetRandom use; only each part's saved choice stays active, since
        // neither part starts in the carousel.
        _centerElements = new KSprite[AvatarParts.Center.Length];
        for (int i = 0; i < AvatarParts.Center.Length; i++)
        {
            _centerElements[i] = new GameObject(AvatarParts.Center[i]).AddComponent<KSprite>();
            _centerElements[i].Layer = Layers.Dialog1;
            _centerElements[i].Load("Atlases/Gameplay/Gameplay", AvatarParts.Center[i]);
            _centerElements[i].transform.parent = _face.transform;
            _centerElements[i].transform.localPosition = new Vector3(0, 0, -0.3f);
            if(i!=_center) _centerElements[i].gameObject.SetActive(false);
        }
        _bottomElements = new KSprite[AvatarParts.Bottom.Length];
        for (int i = 0; i < AvatarParts.Bottom.Length; i++)
        {
            _bottomElements[i] = new GameObject(AvatarParts.Bottom[i]).AddComponent<KSprite>();
            _bottomElements[i].Layer = Layers.Dialog1;
            _bottomElements[i].Load("Atlases/Gameplay/Gameplay", AvatarParts.Bottom[i]);
            _bottomElements[i].transform.parent = _face.transform;
            _bottomElements[i].transform.localPosition = new Vector3(0, 0, -0.1f);
            if (i!=_bottom) _bottomElements[i].gameObject.SetActive(false);
        }

        // Only the top button starts LightYellow because Top is the starting active part;
        // ActivatePart and DeactivatePart set these colors from then on.
        _topButton = new GameObject("TopButton").AddComponent<KSpriteButton>();
        _topButton.transform.parent = _back.transform;
        _topButton.Layer = Layers.Dialog1;
        _topButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        _topButton.NormalSpritePath = "PartBack";
        _topButton.NormalColor = Palette.LightYellow;
        _topButton.Load();
        var topIcon= new GameObject("Icon").AddComponent<KSprite>();
        topIcon.transform.parent = _topButton.transform;
        topIcon.transform.localPosition = new Vector3(0, 10,-0.1f);
        topIcon.Layer = Layers.Dialog1;
        topIcon.Load("Atlases/Dialogs/Dialogs", "TopIcon");

        _topButton.OnPressed += delegate(object sender, EventArgs e)
        {
            SwitchPartTo(Part.Top);
        };

        _centerButton = new GameObject("CenterButton").AddComponent<KSpriteButton>();
        _centerButton.transform.parent = _back.transform;
        _centerButton.Layer = Layers.Dialog1;
        _centerButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        _centerButton.NormalSpritePath = "PartBack";
        _centerButton.Load();
        var centerIcon = new GameObject("Icon").AddComponent<KSprite>();
        centerIcon.transform.parent = _centerButton.transform;
        centerIcon.transform.localPosition = new Vector3(0, 10, -0.1f);
        centerIcon.Layer = Layers.Dialog1;
        centerIcon.Load("Atlases/Dialogs/Dialogs", "CenterIcon");

        _centerButton.OnPressed += delegate(object sender, EventArgs e)
        {
            SwitchPartTo(Part.Center);
        };

        _bottomButton = new GameObject("BottomButton").AddComponent<KSpriteButton>();
        _bottomButton.transform.parent = _back.transform;
        _bottomButton.Layer = Layers.Dialog1;
        _bottomButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        _bottomButton.NormalSpritePath = "PartBack";
        _bottomButton.Load();
        var bottomIcon = new GameObject("Icon").AddComponent<KSprite>();
        bottomIcon.transform.parent = _bottomButton.transform;
        bottomIcon.transform.localPosition = new Vector3(0, 10, -0.1f);
        bottomIcon.Layer = Layers.Dialog1;
        bottomIcon.Load("Atlases/Dialogs/Dialogs", "BottomIcon");

        _bottomButton.OnPressed += delegate(object sender, EventArgs e)
        {
            SwitchPartTo(Part.Bottom);
        };

        // The part buttons form a row 150 units apart: top at -150, center at 0, bottom at +150.
        _centerButton.transform.localPosition = new Vector3(0,-10,-0.1f);

        _topButton.transform.localPosition = new Vector3(_centerButton.transform.localPosition.x - 150, _centerButton.transform.localPosition.y,-0.1f);
        _bottomButton.transform.localPosition = new Vector3(_centerButton.transform.localPosition.x + 150, _centerButton.transform.localPosition.y, -0.1f);

        float distance = 80;

        _skinColorButtons = new KSpriteButton[Palette.SkinColors.Length];
        for (int i = 0; i < Palette.SkinColors.Length; i++)
        {
            _skinColorButtons[i] = new GameObject("Color" + i).AddComponent<KSpriteButton>();
            _skinColorButtons[i].transform.parent = _back.transform;
            // Centers the row on x = 0: with 4 colors and distance 80, x = -120 + i * 80 gives
            // -120, -40, 40 and 120.
            _skinColorButtons[i].transform.localPosition = new Vector3((_skinColorButtons.Length-1)*distance*-0.5f+i*distance, -130, -0.1f);
            _skinColorButtons[i].Layer = Layers.Dialog1;
            _skinColorButtons[i].CollectionPath = "Atlases/Dialogs/Dialogs";
            _skinColorButtons[i].NormalSpritePath = "SkinColor";
            _skinColorButtons[i].NormalColor = Palette.SkinColors[i];
            _skinColorButtons[i].Load();

            // A for loop shares one variable across iterations, so each handler captures its own
            // copy; without it every button would pass Palette.SkinColors.Length to SwitchSkinTo.
            int colorIndex = i;
            _skinColorButtons[i].OnPressed += delegate(object sender, EventArgs e)
            {
                SwitchSkinTo(colorIndex);
            };
        }

        // Starts on the first color button; the SwitchSkinTo call at the end of Load moves it to
        // the saved color without animation.
        _skinSelector = new GameObject("SkinSelector").AddComponent<KSprite>();
        _skinSelector.transform.parent = _back.transform;
        _skinSelector.transform.localPosition = _skinColorButtons[0].transform.localPosition;
        _skinSelector.Layer = Layers.Dialog1;
        _skinSelector.Load("Atlases/Dialogs/Dialogs", "SkinSelector");
        _skinSelector.Color = Palette.SkinColors[0];

        _randomAvatarButton = new GameObject("RandomAvatarButton").AddComponent<DialogButton>();
        _randomAvatarButton.transform.parent = _back.transform;
        _randomAvatarButton.transform.localPosition = new Vector3(0, -250, -0.1f);
        _randomAvatarButton.Layer = Layers.Dialog1;
        _randomAvatarButton.Load(LangLibrary.GetText("Avatar.Random"), DialogButton.Resource.None, -1, Palette.ButtonsBlue);
        _randomAvatarButton.OnPressed += SetRandom;

        _saveButton = new GameObject("SaveButton").AddComponent<DialogButton>();
        _saveButton.transform.parent = _back.transform;
        _saveButton.transform.localPosition = new Vector3(0, -350, -0.1f);
        _saveButton.Layer = Layers.Dialog1;
        _saveButton.Load(LangLibrary.GetText("Avatar.Save"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
        // The only place edited values reach the player, followed by a positive close result.
        _saveButton.OnPressed += delegate(object sender, EventArgs e)
        {
            Alpha.Player.RealPlayer.AvatarSkinColor = _skinColor;
            Alpha.Player.RealPlayer.AvatarTop = _top;
            Alpha.Player.RealPlayer.AvatarCenter = _center;
            Alpha.Player.RealPlayer.AvatarBottom = _bottom;
            OnCloseHandler(DialogResult.Positive);
        };

        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _closeButton.transform.parent = _back.transform;
        _closeButton.Layer = Layers.Dialog1;
        _closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Palette.Gray;
        _closeButton.Load();

        // Puts the close button 25 units plus its own size in from the panel's top-right corner,
        // which is why its Size is read after Load.
        _closeButton.transform.localPosition = new Vector3(_back.Size.x * 0.5f - 25 - _closeButton.Size.x,
              _back.Size.y * 0.5f - 25 - _closeButton.Size.y, -0.1f);
        // Reports DefaultCloseAnswer without writing the fields to the player, so edits are
        // dropped.
        _closeButton.OnPressed += delegate(object sender, EventArgs args)
        {
            OnCloseHandler(DefaultCloseAnswer);
        };
        // Apply the saved skin instantly, before base.Load runs.
        SwitchSkinTo(_skinColor,false);
        base.Load();
    }

    /// <summary>
    /// Returns at once if the part is already active. Otherwise it reduces the old part to its
    /// selected sprite and clears the carousel, passing the face as childsParent. It then adds the
    /// new part's sprites with the z margin of that part's layer. _activePart changes before
    /// ActivatePart, so a SelectedChanged raised by its SetSelection writes into the new part's
    /// field.
    /// </summary>
    private void SwitchPartTo(Part part)
    {
        if(_activePart==part) return;

        switch (_activePart)
        {
            case Part.Top:
                DeactivatePart(_topElements, _top, _topButton);
                break;
            case Part.Center:
                DeactivatePart(_centerElements, _center, _centerButton);
                break;
            case Part.Bottom:
                DeactivatePart(_bottomElements, _bottom, _bottomButton);
                break;
        }

        _items.Clear(childsParent:_face.transform);

        _activePart = part;
        switch (_activePart)
        {
            case Part.Top:
                // Each margin equals the part's fixed depth on the face, so a sprite keeps its
                // layer both in and out of the carousel.
                _items.ChildsZMargin = -0.2f;
                ActivatePart(_topElements, _top,_topButton);
                break;
            case Part.Center:
                _items.ChildsZMargin = -0.3f;
                ActivatePart(_centerElements, _center,_centerButton);
                break;
            case Part.Bottom:
                _items.ChildsZMargin = -0.1f;
                ActivatePart(_bottomElements, _bottom,_bottomButton);
                break;
        }
    }

    /// <summary>
    /// Stores the skin index, recolors face and selector, and moves the selector onto that color's
    /// button. Running actions are stopped first so an older tween cannot keep working against the
    /// new one. index must be valid for both Palette.SkinColors and _skinColorButtons, which Load
    /// makes the same length.
    /// </summary>
    private void SwitchSkinTo(int index, bool animate=true)
    {
        _skinColor = index;
        _skinSelector.StopAllActions();
        _face.StopAllActions();
        if (animate)
        {
            _skinSelector.RunAction(new ActionColorTo(Palette.SkinColors[index], 0.1f));
            _skinSelector.RunAction(new ActionPositionTo(_skinColorButtons[index].transform.position, 0.1f));
            _face.RunAction(new ActionColorTo(Palette.SkinColors[index], 0.1f));
        }else
        {
            _skinSelector.Color = Palette.SkinColors[index];
            _skinSelector.transform.localPosition = _skinColorButtons[index].transform.localPosition;
            _face.Color = Palette.SkinColors[index];
        }
    }

    /// <summary>
    /// Hides every sprite of the part except the selected one and sets that one's x back to 0,
    /// where the carousel may have offset it; the part's button goes back to white and Normal.
    /// </summary>
    private void DeactivatePart(KSprite[] elements, int active, KSpriteButton button)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            if (active != i) elements[i].gameObject.SetActive(false);
            else
            {
                var position = elements[i].transform.localPosition;
                position.x = 0;
                elements[i].transform.localPosition = position;
            }
        }

        button.NormalColor = Color.white;
        button.Color = Color.white;
        button.State = KButton.States.Normal;

    }

    /// <summary>
    /// Shows all sprites of the part, hands them to the carousel, selects the stored index and
    /// highlights the button in LightYellow; it expects the carousel to be cleared and its z margin
    /// set for this part.
    /// </summary>
    private void ActivatePart(KSprite[] elements, int active, KSpriteButton button)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].gameObject.SetActive(true);
        }

        _items.AddChilds(elements);
        _items.SetSelection(active);

        button.NormalColor = Palette.LightYellow;
        button.Color = Palette.LightYellow;
        button.State = KButton.States.Normal;
    }

    /// <summary>
    /// Re-rolls all three parts and the skin. In the two parts outside the carousel, the sprites
    /// shown now are hidden first. The new choices are then shown and reset to their full fixed
    /// face positions, since DeactivatePart only resets x. The active part moves with JumpTo
    /// instead.
    /// </summary>
    private void SetRandom(object sender, EventArgs e)
    {
        switch (_activePart)
        {
            case Part.Top:
                _centerElements[_center].gameObject.SetActive(false);
                _bottomElements[_bottom].gameObject.SetActive(false);
                break;
            case Part.Center:
                _topElements[_top].gameObject.SetActive(false);
                _bottomElements[_bottom].gameObject.SetActive(false);
                break;
            case Part.Bottom:
                _topElements[_top].gameObject.SetActive(false);
                _centerElements[_center].gameObject.SetActive(false);
                break;
        }

        _top = Help.Random.Next(_topElements.Length);
        _center = Help.Random.Next(_centerElements.Length);
        _bottom = Help.Random.Next(_bottomElements.Length);

        switch (_activePart)
        {
            case Part.Top:
                _items.JumpTo(_top);
                _centerElements[_center].gameObject.SetActive(true);
                _bottomElements[_bottom].gameObject.SetActive(true);
                _centerElements[_center].transform.localPosition = new Vector3(0, 0, -0.3f);
                _bottomElements[_bottom].transform.localPosition = new Vector3(0, 0, -0.1f);
                break;
            case Part.Center:
                _topElements[_top].gameObject.SetActive(true);
                _bottomElements[_bottom].gameObject.SetActive(true);
                _topElements[_top].transform.localPosition = new Vector3(0, 0, -0.2f);
                _items.JumpTo(_center);
                _bottomElements[_bottom].transform.localPosition = new Vector3(0, 0, -0.1f);
                break;
            case Part.Bottom:
                _topElements[_top].gameObject.SetActive(true);
                _centerElements[_center].gameObject.SetActive(true);
                _topElements[_top].transform.localPosition = new Vector3(0, 0, -0.2f);
                _centerElements[_center].transform.localPosition = new Vector3(0, 0, -0.3f);
                _items.JumpTo(_bottom);
                break;
        }

        // Unlike the call in Load, this one animates.
        SwitchSkinTo(Help.Random.Next(Palette.SkinColors.Length));
    }

    /// <summary>
    /// Element sprites start as root objects and are moved between the carousel and the face, so
    /// each one is destroyed directly. The null checks use Unity's overloaded equality, which also
    /// treats already destroyed objects as null.
    /// </summary>
    protected override void OnDestroy()
    {
        for (int i = 0; i < _topElements.Length; i++)
        {
            if (_topElements[i] != null) GameObject.Destroy(_topElements[i].gameObject);
        }

        for (int i = 0; i < _centerElements.Length; i++)
        {
            if (_centerElements[i] != null) GameObject.Destroy(_centerElements[i].gameObject);
        }

        for (int i = 0; i < _bottomElements.Length; i++)
        {
            if (_bottomElements[i] != null) GameObject.Destroy(_bottomElements[i].gameObject);
        }

        base.OnDestroy();
    }
}
