using System;
using UnityEngine;

public class LODResolver : MonoBehaviour
{
    public event Action OnLODsChanged;
}
