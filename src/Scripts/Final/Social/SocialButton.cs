/*
 * Square button, 114 on each side, in the Facebook palette colour. It can swap its label for a
 * waiting indicator while disabled. Whether it is waiting is tracked only by whether the indicator
 * object exists.
 */
using UnityEngine;

public class SocialButton : KSlicedButton 
{
    public const int SIZE = 114;

    private UIWaitingIndicator _waitingIndicator;

    public override void Load()
    {
        Size = new Vector3(SIZE, SIZE, 0);

        NormalColor = Palette.Facebook;

        base.Load();
    }

    
    /// <summary>
    /// The getter reports waiting whenever the indicator field is non-null.
    /// </summary>
    public bool Waiting
    { 
		get    
		{ 
            return _waitingIndicator != null; 
        }

        set
        {
            // Setting the current value again does nothing, so the indicator is never created
            // twice and never destroyed when absent.
            if (value == Waiting)
            {
                return;
            }

            if (value)
            {
                if (Label != null)
                {
                    Label.gameObject.SetActive(false);
                }

                // The indicator becomes a child placed just below the centre and slightly in
                // front, with the button's layer and sorting order, and the button is disabled
                // while it shows.
                _waitingIndicator = UIWaitingIndicator.Create(null);             
                _waitingIndicator.transform.parent = transform;

                _waitingIndicator.transform.localPosition = new Vector3(0, -20f, -0.1f);
                _waitingIndicator.LayerId = Layer;
                _waitingIndicator.SortingOrder = SortingOrder;

                State = States.Disabled;
            }
            else
            {
                if (Label != null)
                {
                    Label.gameObject.SetActive(true);
                }
                
                // The indicator object is destroyed and the field is cleared, which makes Waiting
                // read false; the button then returns to Normal.
                GameObject.Destroy(_waitingIndicator.gameObject);
                _waitingIndicator = null;

                State = States.Normal;
            }
        }
    }    
}
