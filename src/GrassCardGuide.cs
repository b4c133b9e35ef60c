using UnityEngine;

public class GrassCardGuide : MonoBehaviour
{
}
