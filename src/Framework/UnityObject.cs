using UnityEngine;

// Base of the project's MonoBehaviours (ActionObject, RectMesh, Gameplay...).
public class UnityObject : MonoBehaviour
{
}
