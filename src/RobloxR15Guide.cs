/*
 * A MonoBehaviour holding one public reference to a RobloxTemplateGuide component.
 */
using UnityEngine;

public class RobloxR15Guide : MonoBehaviour
{
    public RobloxTemplateGuide templateGuide;
}
