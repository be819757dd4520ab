/*
 * Spawns a burst of money or coin sprites at a source point and scatters each one briefly. It then
 * flies each sprite to a target with delays 0.05 s apart and destroys the sprite when it arrives,
 * so the returned array soon refers to destroyed objects.
 */
using UnityEngine;
using Alpha;
using System;

public class MoneyPuff : MonoBehaviour
{
  public enum Types
  {
    Money,
    Coins
  }

  public static KSprite[] Show(Types type, int count, Vector3 source, Vector3 target, float delay = 0.0f, System.Action callback = null, int layer = 0)
  {
    KSprite[] sprites = new KSprite[count];

    for (int i = 0; i < count; i++)
    {
      float delay_each = delay + i * 0.05f;
      Vector3 target_each = target;

      KSprite money = new GameObject("m" + i).AddComponent<KSprite>();
      money.gameObject.layer = layer;

      // Offsets each sprite's z by i + 0.01, so no two sprites in the stack share a depth.
      money.transform.localPosition = source - new Vector3(0, 0, i + 0.01f);

      target_each.z = money.transform.position.z;

      money.Load("Atlases/Gameplay/Gameplay", (type == Types.Money) ? "BrokerMoney" : "CoinsIcon");

      money.RunAction(new ActionSequence(
        new ActionEaseExponentialOut(new ActionUnion(
          new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-90, 90)), 0.5f),
          new ActionPositionRandom(source, 100, 50, 0.5f)
          )),
        new ActionCallFunc(delegate(IActionTarget fu) {
          Animations.FlyToBar(money, target_each, delay_each, null, delegate() {
            if (callback != null)
            {
              callback();
              // callback is a parameter shared by every sprite's closure, so clearing it makes it
              // fire only once, for the first sprite to land.
              callback = null;
            }
            GameObject.Destroy(money.gameObject);
          });
        })
        ));

      sprites[i] = money;
    }

    return sprites;
  }
}
