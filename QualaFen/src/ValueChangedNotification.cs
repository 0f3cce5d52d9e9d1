/*
 * MediatR notification carrying one integer value, which is zero until SetValue is called.
 */
using MediatR;

internal sealed class ValueChangedNotification : INotification
{
    private int _Value;

    public ValueChangedNotification()
    {
    }

    public int GetValue()
    {
        return _Value;
    }

    public void SetValue(int value)
    {
        _Value = value;
    }
}
