/*
 * Shows an animated row of bouncing dots as a waiting indicator. Create attaches the component to
 * a given or new GameObject. Awake prepares a centre-pivot copy of the dot sprite. Start builds
 * one child SpriteRenderer per dot and starts a looping hop on each, staggered in time so the dots
 * move in a wave. Color, SortingOrder and LayerId keep values that Start applies to new dots, and
 * they push later changes onto dots already built. OnDestroy stops the animations and destroys the
 * sprite copy made in Awake.
 */
using UnityEngine;
using Alpha;


/// <summary>
/// Похоже на стандартный DEFAULT индикатор фейсбука
/// </summary>
public class UIWaitingIndicator : UnityObject
{
    public int DotsCount = 3;

    private Sprite _dotSprite;
    private ActionSpriteRendererTarget[] _dots;

    private int _sortingOrder;
    private Color _color = Color.white;

    public static UIWaitingIndicator Create(GameObject owner = null)
    {
        if (owner == null)
            owner = new GameObject("WaitingIndicator");
        return owner.AddComponent<UIWaitingIndicator>();
    }

    protected void Awake()
    {
        _dotSprite = Resources.Load<Sprite>("dot");
        if (_dotSprite == null)
        {
            Debug.LogError("Can't load dot sprite");
            return;
        }

        // Re-creates the sprite with a centred pivot and 1 pixel per unit, so the dot offsets in
        // Start are measured in texture pixels at scale 1; this copy is owned here and destroyed
        // in OnDestroy.
        _dotSprite = Sprite.Create(_dotSprite.texture, _dotSprite.textureRect, new Vector2(0.5f, 0.5f), 1f, 0, SpriteMeshType.FullRect);
    }

    protected void Start()
    {
        if (DotsCount <= 0)
            DotsCount = 3;

        _dots = new ActionSpriteRendererTarget[DotsCount];

        var deltaPos = 22;
        var positionY = 15;
        var actionDuration = 1f;
        var actionDelay = 0.1f;
        // Centres the row on the object: with 3 dots spaced 22 apart, the first dot sits at x =
        // -22, the others at 0 and 22.
        var startPosition = new Vector3(-deltaPos*(DotsCount-1)/2f, 0, 0);

        for (int i = 0; i < _dots.Length; i++)
        {
            var dotSpriteRenderer = new GameObject("dot").AddComponent<SpriteRenderer>();
            dotSpriteRenderer.sprite = _dotSprite;
            dotSpriteRenderer.color = _color;
            dotSpriteRenderer.sortingOrder = _sortingOrder;
            dotSpriteRenderer.gameObject.layer = gameObject.layer;
            dotSpriteRenderer.transform.parent = transform;
            dotSpriteRenderer.transform.localScale = new Vector3(1,1,1);
            dotSpriteRenderer.transform.localPosition = startPosition;

            _dots[i] = new ActionSpriteRendererTarget(dotSpriteRenderer, true);

            startPosition.x += deltaPos;

            // Each loop lasts delay + 0.3 + 0.5 + (1 - delay) = 1.8 s whatever the delay. The
            // staggered starts (0.1, 0.2 and 0.3 s for three dots) therefore stay out of phase,
            // and the dots keep hopping one after another.
            _dots[i].RunAction(new ActionRepeatForever(new ActionSequence(
                new ActionDelay(actionDelay),
                new ActionEaseBackOut(new ActionPositionBy(0, positionY, 0, 0.3f),1.70158f),
                new ActionEaseBounceOut(new ActionPositionBy(0, -positionY, 0, 0.5f)),
                new ActionDelay(actionDuration - actionDelay)
                )
            ));

            actionDelay += 0.1f;
        }
    }

    protected void OnDestroy()
    {
        if (_dots != null)
            for (int i = 0; i < _dots.Length; i++)
                _dots[i].StopAllActions();
        if (_dotSprite != null)
            Destroy(_dotSprite);
    }

    public Color Color
    {
        get
        {
            return _color;
        }

        set
        {
            _color = value;
            // Before Start no dots exist yet, and the stored value is applied when they are
            // created.
            if (_dots != null)
                for (int i = 0; i < _dots.Length; i++)
                    _dots[i].Target.color = _color;
        }
    }

    public int SortingOrder
    {
        get
        {
            return _sortingOrder;
        }

        set
        {
            _sortingOrder = value;
            if (_dots != null)
                for (int i = 0; i < _dots.Length; i++)
                    (_dots[i].Target as Renderer).sortingOrder = _sortingOrder;
        }
    }

    public int LayerId
    {
        get
        {
            return gameObject.layer;
        }
        set
        {
            gameObject.layer = value;
            if (_dots != null)
                for (int i = 0; i < _dots.Length; i++)
                    _dots[i].Target.gameObject.layer = value;
        }
    }
}
