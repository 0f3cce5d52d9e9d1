using System;

/// <summary>Tags a type as a marker (<see cref="ModuleIdAttribute"/> carries it); it adds no behaviour.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
internal sealed class MarkerAttribute : Attribute { }
