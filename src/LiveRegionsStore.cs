using UnityEngine;

public class LiveRegionsStore : MonoBehaviour
{
}
