/*
 * A MonoBehaviour component type that declares no members of its own.
 */
using UnityEngine;

public class RobloxTemplateGuide : MonoBehaviour
{
}
