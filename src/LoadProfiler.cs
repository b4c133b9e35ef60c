using UnityEngine;

public class LoadProfiler : MonoBehaviour
{
}
