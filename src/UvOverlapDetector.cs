/*
 * A component that only holds a public SubmeshUvCoverage reference and has no methods.
 */
using UnityEngine;

public class UvOverlapDetector : MonoBehaviour
{
    public SubmeshUvCoverage coverage;
}
