using System;
using MediatR;

/// <summary>
/// MediatR notification carrying the event type that was chosen.
/// </summary>
internal sealed class TypeSelectedNotification : INotification
{
    private Type _eventType;

    public Type EventType() => _eventType;

    public void EventType(Type value) => _eventType = value;
}
