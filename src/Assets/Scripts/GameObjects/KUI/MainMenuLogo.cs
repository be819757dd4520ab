/*
 * Drives a menu logo, made of a main sprite and two child sprites named Fist and Version, from one
 * 0..1 Value that slides the children vertically. A nested timed action animates that Value.
 */
using System;
using UnityEngine;
using Alpha;

public class MainMenuLogo : KGUI
{
  public float _value;

  private tk2dSprite _name;
  private tk2dSprite _fist;
  private tk2dSprite _version;

  private void Awake()
  {
    _name = GetComponent<tk2dSprite>();
    _fist = transform.Find("Fist").GetComponent<tk2dSprite>();
    _version = transform.Find("Version").GetComponent<tk2dSprite>();
    Value = 0.0f;
  }

  public float Value
  {
    get
    {
      return _value;
    }
    set
    {
      _value = value;
      // Value 0 puts Fist at y 180 and Version at y -110, and Value 1 moves them to 210 and 132.
      // At 0.5 they sit at 195 and 11.
      _fist.transform.localPosition    = new Vector3(8.0f, Mathf.Lerp(180.0f, 210.0f, _value), 0.4f);
      _version.transform.localPosition = new Vector3(-72.0f, Mathf.Lerp(-110.0f, 132.0f, _value), 0.2f);
    }
  }

  public override Vector2 Size
  {
    get
    {
      return (Vector2)_name.GetUntrimmedBounds().size;
    }
  }

  public ActionInterval CreateActionValueTo(float value, float duration)
  {
    return new ActionValueTo(this, value, duration);
  }

  private class ActionValueTo : ActionInterval
  {
    private float _startValue;
    private float _delta;
    private MainMenuLogo _logo;

    public ActionValueTo(MainMenuLogo logo, float value, float duration) : base(duration)
    {
      _delta = value;
      _logo  = logo;
    }

    internal override void Start(IActionTarget target)
    {
      base.Start(target);

      _startValue = _logo.Value;
      // The constructor stored the end value in _delta, and here it becomes the distance from the
      // current Value. Going from 0.2 to 1 gives 0.8, so f = 0.5 yields 0.6.
      _delta -= _startValue;
    }

    internal override void Update(float f)
    {
      _logo.Value = _startValue + _delta*f;
    }
  }
}
