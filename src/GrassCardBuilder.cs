using UnityEngine;

public class GrassCardBuilder : MonoBehaviour
{
}
