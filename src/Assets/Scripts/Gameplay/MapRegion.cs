/*
 * Runs one map region: it adds a tap gesture, draws editor gizmos for its content area and zoom
 * box, and manages a last-income label under the region name. Awake creates the label hidden,
 * Start places it, and ShowLastIncome and HideLastIncome toggle it through the _lastIncomeVisible
 * flag, while color changes pass the displayed alpha to the name, pin and label.
 */
using TouchScript.Gestures;
using UnityEngine;

public class MapRegion : MapObject
{
    [SerializeField]
    private Vector2 _contentSize = new Vector2(500, 500);
    public Vector2 ZoomInCenter = new Vector2(50, 50);
    public float ZoomInSize = 50;
    public Vector2 RocketPlace = new Vector2(100, 100);

    public MapRegionView RegionView;
    public MapPin PinObject;
    public MapIcons IconsObject;
    public TextLabel Name;

    public TapGesture Tap;

    public KText _lastIncomeText;
    bool _lastIncomeVisible;

    protected void Awake()
    {
        Tap = gameObject.AddComponent<TapGesture>();
        // A press must end within 0.3 seconds to count as a tap.
        Tap.TimeLimit = 0.3f; 

        _lastIncomeText = new GameObject("LastIncome").AddComponent<KText>();
        _lastIncomeText.transform.parent = transform;
        _lastIncomeText.FontPath = "Fonts/Rodchenko";
        _lastIncomeText.FontSize = 22;
        _lastIncomeText.Load();
        // The flag is set to true first so HideLastIncome does not return early, and passing false
        // hides the label at once without animating.
        _lastIncomeVisible = true;
        HideLastIncome(false);
    }

    protected void Start()
    {
        // Places the label 28 units below the name label.
        _lastIncomeText.transform.localPosition = Help.Translate(Name.transform.localPosition, 0, -28, 0);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;

        Vector2 offset = Vector2.zero;
        // The cube is centered at half the size so its corner sits at the local origin; a 500x500
        // size gives center (250, 250), spanning (0, 0) to (500, 500).
        offset.x += ContentSize.x/2;
        offset.y += ContentSize.y/2;

        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(offset, ContentSize);

        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(ZoomInCenter, new Vector2(ZoomInSize, ZoomInSize));
        Gizmos.color = Color.white;

        // Restores the identity matrix so later gizmos are not drawn in this region's space.
        Gizmos.matrix = Matrix4x4.identity;
    }

    public Vector2 ContentSize
    {
        get { return _contentSize; }
        set { _contentSize = value; }
    }

    protected override void OnColorChanged()
    {
        Name.Color = Help.SetOpacity(Name.Color, _displayedColor.a);
        PinObject.Opacity = _displayedColor.a;
        _lastIncomeText.Color = Help.SetOpacity(_lastIncomeText.Color, _displayedColor.a);  
    }

    public void ShowLastIncome(int value, int regionIndex)
    {
        if (value == 0)
        {
            HideLastIncome();
            return;
        }

        if (value < 0)
        {
            _lastIncomeText.Color = new Color32(142, 1, 20, 255);
            _lastIncomeText.Text = Help.FormatMoney(value);
        }
        else
        {   
            // Region index 0 gets dark green, and other regions get light green.
            if(regionIndex == 0)
                _lastIncomeText.Color = new Color32(0, 160, 0, 255);
            else
                _lastIncomeText.Color = new Color32(196, 255, 53, 255); 

            _lastIncomeText.Text = "+" + Help.FormatMoney(value);
        }

        // The text and color update even while visible, but only a hidden label flips in, after a
        // random delay of 0 to 0.29.
        if(_lastIncomeVisible)
            return; 
       
        _lastIncomeVisible = true;
        _lastIncomeText.StopAllActions();
        _lastIncomeText.gameObject.SetActive(true);
        Animations.HorizontalFlipIn(_lastIncomeText, Help.Random.Next(30) * 0.01f, null, 1);
    }

    public void HideLastIncome(bool animate = true)
    {
        // Calls made while the label is already hidden do nothing, and stopping actions cancels
        // any flip-in still running.
        if(!_lastIncomeVisible)
            return;

        _lastIncomeVisible = false;
        _lastIncomeText.StopAllActions();

        if (animate)
        {
            Animations.HorizontalFlipOut(_lastIncomeText, 0, () =>
                {
                    _lastIncomeText.gameObject.SetActive(false);
                });
            
        }
        else
        {
            // Without animation, the label is collapsed to zero height and deactivated
            // immediately.
            _lastIncomeText.transform.localScale = new Vector3(1, 0, 1);
            _lastIncomeText.gameObject.SetActive(false);
        }
    }

    public void UpdateView()
    {
        RegionView.UpdateMesh();
    }
}
