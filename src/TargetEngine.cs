/*
 * Four engine targets as enum values, numbered 0 to 3 in declared order.
 */
namespace MechaPaint.AssetForge
{
    public enum TargetEngine
    {
        Unity,
        Unreal,
        Godot,
        Roblox
    }
}
