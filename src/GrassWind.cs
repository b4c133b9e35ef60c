/*
 * References the card builder and grass controller, with no behaviour.
 */
using UnityEngine;

public class GrassWind : MonoBehaviour
{
    public GrassCardBuilder builder;
    public GrassController grass;
}
