/*
 * Fades a rain effect in and out over TRANSITION_TIME seconds, ramping particle emission, sound
 * volume and a screen water overlay together. StartEffect activates the object and enters the
 * fade-in state (1). StopEffect enters the fade-out state (-1), and when that ends the particles
 * and sound stop and the object is deactivated. The overlay is touched only when the player has
 * not chosen simple graphics.
 */
using UnityEngine;
using Alpha;

public class Rain : MonoBehaviour
{
  private const float TRANSITION_TIME = 3.0f;
  private const int PARTICLE_MIN = 0;
  private const int PARTICLE_MAX = 50;
  private const float VOLUME_MIN = 0.0f;
  private const float VOLUME_MAX = 1.0f;
  private const float WATER_MIN = 0.0f;
  private const float WATER_MAX = 0.08f;

  private AudioSource _sfx;
  private ScreenWater _water;

  [HideInInspector]
  public ParticleSystem Particle;

  /// <summary>
  /// 1 means fading in, -1 means fading out, and 0 means settled.
  /// </summary>
  private int _state;
  private float _time;

  private void Awake()
  {
    Particle = gameObject.GetComponentInChildren<ParticleSystem>();
    // Places the emitter above the top of the target screen and stretches it to the larger of
    // twice the screen width or the screen height, so the rain covers the view.
    Particle.transform.position        = new Vector3(Help.ScreenCenter.x - 200.0f, Help.TargetScreenSize.y + 200.0f, -1.0f);
    Particle.transform.localScale      = new Vector3(Mathf.Max(Help.ScreenSize.x * 2.0f, Help.ScreenSize.y), 1.0f, 1.0f);

    _sfx   = GetComponent<AudioSource>();
    _water = SceneController.Instance.tk2dCamera.GetComponent<ScreenWater>();
  }

  public void SetColor(Color color)
  {
    var main = Particle.main;
    main.startColor = color;
  }

  public void SetSfx(AudioClip clip)
  {
    _sfx.clip = clip;
    _sfx.Play();
  }

  public void StopEffect()
  {
    // Fade-out counts from zero elapsed time, so calling it during a fade-in restarts the ramp
    // from full values.
    _state = -1;
    _time = 0.0f;
  }

  public void StartEffect()
  {
    gameObject.SetActive(true);
    _state  = 1;
    _time   = 0.0f;

    Particle.Play();
    _sfx.Play();

    if (!Player.RealPlayer.SimpleGraphic)
    { 
        _water.Intens = 0.0f;
        _water.enabled = true;
    }
  }

  private void Update()
  {
    // Mirrors the global sfx mute every frame, writing mute only when it differs.
    if (SoundManager.Instance.MuteSfx)
    {
      if (!_sfx.mute)
        _sfx.mute = true;
    }
    else
    {
      if (_sfx.mute)
        _sfx.mute = false;
    }

    if (_state == 1)
    {
      _time += Time.deltaTime;

      if (_time >= TRANSITION_TIME)
      {
        _sfx.volume = VOLUME_MAX;
        if (!Player.RealPlayer.SimpleGraphic)
          _water.Intens = WATER_MAX;
        _state = 0;
      }
      else
      {
        // f is the fade progress. At 1.5 s it is 0.5, which gives an emission cap of 25, a volume
        // of 0.5 and a water intensity of 0.04.
        float f = _time / TRANSITION_TIME;
        var rate = Particle.emission.rateOverTime;
        rate.constantMax = Mathf.Lerp(PARTICLE_MIN, PARTICLE_MAX, f);
        var emission = Particle.emission;
        emission.rateOverTime = rate;
        _sfx.volume = Mathf.Lerp(VOLUME_MIN, VOLUME_MAX, f);

        if (!Player.RealPlayer.SimpleGraphic)
          _water.Intens = Mathf.Lerp(WATER_MIN, WATER_MAX, f);
      }
    }
    else if (_state == -1)
    {
      _time += Time.deltaTime;
      
      if (_time >= TRANSITION_TIME)
      {
        Particle.Stop();
        _sfx.Stop();
        _sfx.volume = VOLUME_MIN;
        if (!Player.RealPlayer.SimpleGraphic)
        {
          _water.Intens = 0.0f;
          _water.enabled = false;
        }
        gameObject.SetActive(false);
        _state = 0;
      }
      else
      {
        float f = _time / TRANSITION_TIME;
        var rate = Particle.emission.rateOverTime;
        rate.constantMax = Mathf.Lerp(PARTICLE_MAX, PARTICLE_MIN, f);
        var emission = Particle.emission;
        emission.rateOverTime = rate;
        _sfx.volume = Mathf.Lerp(VOLUME_MAX, VOLUME_MIN, f);

        if (!Player.RealPlayer.SimpleGraphic)
          _water.Intens = Mathf.Lerp(WATER_MAX, WATER_MIN, f);
      }
    }
  }
}
