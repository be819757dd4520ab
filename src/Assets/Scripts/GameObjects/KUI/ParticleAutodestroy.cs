/*
 * Destroys its GameObject after its ParticleSystem has emitted and then run out of live particles,
 * first invoking the optional OnDestroy callback.
 */
using UnityEngine;

public class ParticleAutodestroy : MonoBehaviour
{
  private ParticleSystem _system;

  private ParticleSystem system
  {
    get
    {
      if (_system == null)
        _system = gameObject.GetComponent<ParticleSystem>();

      return _system;
    }
  }

  private bool wasFired;

  public System.Action OnDestroy;

  void LateUpdate()
  {
    if (system.particleCount > 0)
    {
      wasFired = true;
      return;
    }

    if (!wasFired)
      return;

    if (OnDestroy != null)
      OnDestroy();

    Destroy(this.gameObject);
  }
}
