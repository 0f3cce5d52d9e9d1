/*
 * Marks a module with one integer identifier and allows no repeats.
 */
using System;

[Marker]
[System.AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleIdAttribute : Attribute
{
    public readonly int Id;
    public ModuleIdAttribute(int id) { Id = id; }
}
