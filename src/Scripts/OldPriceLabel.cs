/*
 * Text label that overlays a sliced line sprite and keeps the line sized to the label whenever its
 * text changes.
 */
using UnityEngine;
using Alpha;

// Метка "Старая цена" с перечеркнутой линией.
public class OldPriceLabel : KText
{
    private KSlicedSprite _line;

    public OldPriceLabel()
    {
    }

    public override void Load()
    {
        base.Load();

        _line = new GameObject("Line").AddComponent<KSlicedSprite>();
        _line.Load(GameOffer.OfferAtlas, "offerLine");
        _line.transform.parent = transform;
        _line.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        _line.SetBorder(0f, 0f, 0f, 0f);
        UpdateLineSize();
    }

    public new string Text
    {
        get { return base.Text; }
        set 
        {
            base.Text = value;
            UpdateLineSize();
        }
    }

    public void UpdateLineSize()
    {
        // Text can be set before Load creates the line, so sizing is skipped until then.
        if (_line == null)
            return;

        Vector2 size = Size;
        // Height is floored at 20, so a label sized (80, 12) gets a line of (80, 20).
        if (size.y < 20)
            size.y = 20;
        _line.Size = size;
    }
}
