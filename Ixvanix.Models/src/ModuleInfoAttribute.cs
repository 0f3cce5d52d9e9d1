/// <summary>
/// A module-level attribute holding one integer; it is allowed once per module and is not
/// inherited.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleInfoAttribute : System.Attribute
{
    public readonly int Value;
    public ModuleInfoAttribute(int value)
    {
        Value = value;
    }
}
